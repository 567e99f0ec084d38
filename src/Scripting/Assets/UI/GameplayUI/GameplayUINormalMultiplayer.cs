/*
 * Multiplayer gameplay UI. It keeps the normal start behaviour but sends the ranking panel to its
 * multiplayer end and intermediate views. The end ranking here leaves the cyclist boxes visible.
 * The intermediate ranking keeps the same pause bookkeeping, so BackFromRanking restores the
 * earlier pause state.
 */
using UnityEngine;

public class GameplayUINormalMultiplayer : GameplayUINormal
{	
	
	public GameplayUINormalMultiplayer (GameplayUI proxy) : base(proxy)
		
	{
		
	}
	#region ***STATUS***
	
	public override void Start ()
		
	{
		base.Start();
		Proxy.FastForwardingButton.SetActive(true);
	}
	#endregion
	
	#region ***STATUS - RANKING***
	
	public override void ShowEndRanking ()
		
	{
		
		Proxy.EndRankingPanel.SetActive(true);
		RankingPanel panel = Proxy.EndRankingPanel.GetComponent<RankingPanel>();
		panel.ShowMultiplayerEndRanking();
		
		
	}
	
	public override void ShowIntermediateRanking ()
		
	{
		Singleton<SoundManager>.Instance.PlaySound("BUTTON");

		WasPausedWhenShowingRankings = GameplayController.Instance.IsPaused();
		GameplayController.Instance.Pause(true);

		Proxy.EndRankingPanel.SetActive(true);
		RankingPanel panel = Proxy.EndRankingPanel.GetComponent<RankingPanel>();
		panel.ShowMultiplayerIntermediateRanking();
		
	}
	#endregion
}
