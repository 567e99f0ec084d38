/*
 * One row of the challenges list. SetChallangeData binds a Challenge to the row's icons, texts and
 * claim button. OnClaimClick claims the reward, saves, animates the coins and asks the owning
 * subpanel to refresh two seconds later. ChallengesSubpanel reuses rows, so binding resets every
 * element that a claim may have changed.
 */
using UnityEngine;

public class ChallengesItem : MonoBehaviour
{
    public ChallengesSubpanel ChallengesSubpanel;

    public UISprite LeagueIcon;
    public UISprite PrizeIcon;

    public UILabel ChallangeName;
    public UILabel ChallengeTitle;
    public UILabel CashReward;

    public UIButton ClaimButton;

    public UISprite Background;

    public Challenge Challange;

    /// <summary>
    /// Set by the subpanel for rows filtered out of its tab; its culling pass leaves such rows
    /// alone.
    /// </summary>
    public bool Hidden;

    public void SetChallangeData(Challenge challange)
    {
        this.Challange = challange;

        // The badge name gets "_achieved" only while the challenge is achieved but unclaimed; for
        // example, Icon 3 gives "badge_03_achieved". Claimed challenges get the same suffix below.
        this.LeagueIcon.spriteName = "badge_0" + challange.ChallengeStaticData.Icon + (challange.IsAchieved() && !challange.IsClaimed() ? "_achieved" : string.Empty);
        this.ChallengeTitle.text = challange.ChallengeStaticData.TitlePrepared;
        this.ChallangeName.text = challange.ChallengeStaticData.DescriptionPrepared;

        this.ClaimButton.gameObject.SetActive(challange.IsAchieved() && !challange.IsClaimed());
        this.ClaimButton.isEnabled = challange.IsAchieved() && !challange.IsClaimed();

        // A claim fades the button to transparent with a TweenColor. Removing that tween and
        // tweening to opaque white in zero time restores a reused row.
        if (ClaimButton.GetComponent<TweenColor>() != null)
        {
            DestroyImmediate(ClaimButton.GetComponent<TweenColor>());
        }
        TweenColor.Begin(ClaimButton.gameObject, 0, new Color(1f, 1f, 1f, 1f));

        //Claimed
        if (challange.IsClaimed())
        {
            this.CashReward.text = Localization.instance.Get("ID_CLAIMED");
            this.PrizeIcon.gameObject.SetActive(false);
            LeagueIcon.spriteName = "badge_0" + challange.ChallengeStaticData.Icon + "_achieved";

        }
        else
        {
            this.CashReward.text = challange.ChallengeStaticData.CashReward.ToString();
            this.PrizeIcon.gameObject.SetActive(true);
        }


        // activeInHierarchy is also false when the row itself is inactive; in that case both texts
        // anchor to the cash label.
        if (this.ClaimButton.gameObject.activeInHierarchy)
        {
            this.ChallengeTitle.rightAnchor.target = ClaimButton.transform;
            this.ChallangeName.rightAnchor.target = ClaimButton.transform;

        }
        else
        {
            this.ChallengeTitle.rightAnchor.target = CashReward.transform;
            this.ChallangeName.rightAnchor.target = CashReward.transform;
        }

    }

    public void OnClaimClick()
    {
        if (!Challange.IsClaimed())
        {
            Singleton<SoundManager>.Instance.PlaySound("CASH", false);
            CoinAnimation.Instance.PlayAnim(this.PrizeIcon.transform, CashReward, Challange.ChallengeStaticData.CashReward);
            Challange.Claim();

            Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
            ClaimButton.isEnabled = false;

            // Fades the button's alpha to 0 over 0.2 s after a 0.5 s delay.
            TweenColor anim = TweenColor.Begin(ClaimButton.gameObject, 0.2f, new Color(1f, 1f, 1f, 0f));
            anim.delay = 0.5f;
            
        }

       
         // Runs even for an already claimed challenge. The refresh comes two seconds later, after
         // the button's 0.5 s delay and 0.2 s fade.
         ChallengesSubpanel.InvokeUpdateChallenges();

    }
}
