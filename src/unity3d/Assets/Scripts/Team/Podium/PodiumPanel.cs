/*
 * Drives the end-of-tour podium screen. Start loads saved data and sounds, then fills the four
 * jersey winners, the best team and the player-won labels from the single-player tour results.
 * Update keeps the money label in step with the player's balance. Three click handlers switch
 * between the podium, the final rankings panel and the challenges panel by toggling the same set
 * of objects.
 */
using UnityEngine;
using System.Linq;

public class PodiumPanel : MonoBehaviour
{
	public UIPanel ChallengesPanel;
	
	public UILabel YellowRiderName;
	public UILabel YellowTeamName;
	
	public UILabel PolkaRiderName;
	public UILabel PolkaTeamName;
	
	public UILabel GreenRiderName;
	public UILabel GreenTeamName;
	
	public UILabel WhiteRiderName;
	public UILabel WhiteTeamName;
	
	public UILabel WinningTeamName;
	
	public UILabel CurrencyLabel;

	public GameObject RankingPanel;
	public GameObject PodiumContainer;
	public GameObject TopUI;
	public GameObject BackButton;
	public GameObject LeftChallengeBorder;


	public UILabel PlayerWonLabel1;

	public UILabel PlayerWonLabel2;

	private int currentCurrencyLabelValue = -1;

	void Start()
	{
		Singleton<GameDataManager>.Instance.Load();
		Singleton<SoundManager>.Instance.LoadSounds("Generic");
		Singleton<SoundManager>.Instance.PlaySound("PODIUM", false);
		ChallengesPanel.gameObject.SetActive(false);

		// Yellow goes to the lowest total time; OrderBy is stable, so on a tie the cyclist earlier
		// in TourCyclists wins, and an empty list makes the index throw.
		CyclistData yellowLeader = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList()[0];
		// Riders on the player's team show the name the player stored for that cyclist id; other
		// riders show their static full name.
		YellowRiderName.text = yellowLeader.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[yellowLeader.StaticData.CyclistId] : yellowLeader.StaticData.FullName;
		YellowTeamName.text = yellowLeader.TeamData.FullName;
		
		CyclistData greenLeader = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints).ToList()[0];
		GreenRiderName.text = greenLeader.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[greenLeader.StaticData.CyclistId] : greenLeader.StaticData.FullName;
		GreenTeamName.text = greenLeader.TeamData.FullName;
		
		CyclistData polkaLeader = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints).ToList()[0];
		PolkaRiderName.text = polkaLeader.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[polkaLeader.StaticData.CyclistId] : polkaLeader.StaticData.FullName;
		PolkaTeamName.text = polkaLeader.TeamData.FullName;
		
		// White is restricted to riders aged 25 or under before sorting by time; if no rider
		// qualifies, indexing the empty list throws.
		CyclistData whiteLeader = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(cyclist => cyclist.StaticData.Age <= 25).OrderBy(cyclist => cyclist.TotalTime).ToList()[0];
		WhiteRiderName.text = whiteLeader.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[whiteLeader.StaticData.CyclistId] : whiteLeader.StaticData.FullName;
		WhiteTeamName.text = whiteLeader.TeamData.FullName;
		
		// Teams are ranked by each team's TotalTime(), lowest first.
		WinningTeamName.text = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.OrderBy(team => team.TotalTime()).ToList()[0].FullName;

		// This uses the same ordering as the yellow jersey, so the labels show when the yellow
		// leader rides for the player's team.
		bool didPlayerWin = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList()[0].TeamData.IsPlayerTeam;
		PlayerWonLabel1.gameObject.SetActive(didPlayerWin);
		PlayerWonLabel2.gameObject.SetActive(didPlayerWin);
	}

	void Update()
	{
		// The label is skipped until player data exists; the -1 start value makes the first read
		// update the label.
		if (Singleton<GameDataManager>.Instance.PlayerStateData != null)
		{
			if (currentCurrencyLabelValue != Singleton<GameDataManager>.Instance.PlayerStateData.Money)
			{
				currentCurrencyLabelValue = Singleton<GameDataManager>.Instance.PlayerStateData.Money;
				CurrencyLabel.text = currentCurrencyLabelValue.ToString();
			}
		}
	}

	public void FinalStatsClicked()
	{
		RankingPanel tmpPanel = RankingPanel.GetComponent<RankingPanel>();
		// The rankings panel decides from its own DisplayPodium flag whether to show the podium
		// background; BackButtonClicked turns the background off again.
		tmpPanel.SetPodiumBackground(tmpPanel.DisplayPodium);

		PodiumContainer.SetActive(false);
		RankingPanel.SetActive(true);
		TopUI.SetActive(true);
		BackButton.SetActive(true);
	}

	public void BackButtonClicked()
	{
		RankingPanel tmpPanel = RankingPanel.GetComponent<RankingPanel>();
		tmpPanel.SetPodiumBackground(false);
		
		PodiumContainer.SetActive(true);
		RankingPanel.SetActive(false);
		TopUI.SetActive(false);
		BackButton.SetActive(false);
	}

	public void EndOfTourClicked()
	{
		// Finds a sibling named Background under the parent and dims it to dark grey behind the
		// challenges panel.
		UISprite backgroundSprite = transform.parent.FindChild("Background").GetComponent<UISprite>();
		backgroundSprite.color = new Color(0.2f, 0.2f, 0.2f);

		// The panel is made fully opaque before it is shown in podium mode.
		ChallengesPanel.alpha = 1f;
		ChallengesPanel.gameObject.SetActive(true);
		ChallengesPanel.gameObject.GetComponent<ChallengesPanel>().SetPodiumMode();

		PodiumContainer.SetActive(false);
		TopUI.SetActive(true);
		LeftChallengeBorder.SetActive(true);
	}
}
