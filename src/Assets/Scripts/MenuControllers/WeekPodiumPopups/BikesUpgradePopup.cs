/*
 * Shows a bike-part upgrade offer. SetPart fills the popup with the part's current-level and
 * next-level sprites, its price, the bike's four current stats as bars, and a green preview of
 * each stat after the upgrade, then makes the panel visible by setting its alpha to 1. The caller
 * passes a ConfirmationPopupDelegate, which the buy and close buttons later answer with true or
 * false. Both buttons hide the panel again through its alpha rather than deactivating it. The
 * static Instance points at the live popup from Start until the popup is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BikesUpgradePopup : MonoBehaviour {
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the popup's first frame and
    /// after destruction.
    /// </summary>
    public static BikesUpgradePopup Instance;
    
    // UI Sprites
    public UISprite Part1Sprite;
    public UISprite Part2Sprite;
    public UILabel CostLabel;
    public UILabel OldLevelLabel;
    public UILabel NewLevelLabel;
    public UILabel TitleLabel;

    // Current Bike Stats
    public List<UILabel> LabelPoints = new List<UILabel>();
    /// <summary>
    /// LabelPoints2 and FillBar2 get the same current values as LabelPoints and FillBar. Every stat
    /// list is indexed 0 speed, 1 stamina, 2 cardio, 3 strength, so each needs at least four
    /// entries.
    /// </summary>
    public List<UILabel> LabelPoints2 = new List<UILabel>();
    public List<UILabel> LabelExtraPoints = new List<UILabel>();
    public List<UISprite> FillBar = new List<UISprite>();
    public List<UISprite> FillBar2 = new List<UISprite>();
    /// <summary>
    /// The clearing loop in SetPart runs to GreenFill.Count and also indexes LabelExtraPoints, so
    /// that list must be at least as long as GreenFill.
    /// </summary>
    public List<UISprite> GreenFill = new List<UISprite>();
    /// <summary>
    /// Only assigned in SetPart, so BuyButtonClicked and CloseButtonClicked need SetPart to have
    /// run first.
    /// </summary>
    private ConfirmationPopupDelegate _delegate;
    
    void Start() {
        Instance = this;
        TitleLabel.text = Localization.instance.Get("ID_PURCHASE");
    }

    void OnDestroy() {
        Instance = null;
    }

    public void SetPart(BikePart part, ConfirmationPopupDelegate thisDelegate)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        // Logs an analytics event with the helper's recorded upgrade id each time the popup is
        // filled, before any UI changes.
        args.Add("upgrade_ID", Singleton<FlurryDataHelper>.Instance.FirstUpgardeAfterIAP);
        FlurryPluginManager.LogEvent("upgrade_displayed", args);

        this._delegate = thisDelegate;

        // Visibility is controlled only through the panel alpha; the buttons set it back to 0.
        gameObject.GetComponent<UIPanel>().alpha = 1;

        BikePartType type = part.Type;
        string typeString = type.ToString();
        // The next-level sprite name is the lowercased type name plus the current level + 1. For
        // example, current level 2 gives "img_<type>_3", and the old-level sprite below uses
        // "img_<type>_2".
        string spriteName = "img_" + typeString.ToLower() + "_" + (Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(type) + 1).ToString().ToLower();

        NewLevelLabel.text = Localization.instance.Get("ID_LEVEL") + " " + (Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(type) + 1);
        Part2Sprite.spriteName = spriteName;


        int oldLevel = Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(type);
        OldLevelLabel.text = Localization.instance.Get("ID_LEVEL") + " " + oldLevel;
        spriteName = "img_" + typeString.ToLower() + "_" + oldLevel.ToString().ToLower(); ;
        Part1Sprite.spriteName = spriteName;

        CostLabel.text = string.Empty + part.Price;

        LabelPoints[0].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed;
        LabelPoints[1].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina;
        LabelPoints[2].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio;
        LabelPoints[3].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght;


        LabelPoints2[0].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed;
        LabelPoints2[1].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina;
        LabelPoints2[2].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio;
        LabelPoints2[3].text = string.Empty + Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght;

        // Float casts avoid integer division; for example, Speed 30 with MAX_SPEED 100 fills the
        // bar to 0.3.
        FillBar[0].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED;
        FillBar[1].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA;
        FillBar[2].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO;
        FillBar[3].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;


        FillBar2[0].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED;
        FillBar2[1].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA;
        FillBar2[2].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO;
        FillBar2[3].fillAmount = (float)Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;

        // Preview 

        

        if( part == null || Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.GetCurrentLevel(part.Type) == Singleton<GameDataManager>.Instance.BikeStaticData.GetBikeParts(part.Type).Count)
        {
            // The preview is cleared when the current level equals the number of parts defined for
            // this type, so there is nothing to preview. For example, with 5 parts and level 5,
            // every green bar is 0 and every extra label is empty.
            for (int i = 0; i < this.GreenFill.Count; i++)
            {
                GreenFill[i].fillAmount = 0;
                LabelExtraPoints[i].text = string.Empty;
            }
        }else
        {
            if(part.Speed > 0)
            {
                // The green bar shows the current value plus the part's bonus, over the maximum.
                // For example, Speed 30, part.Speed 10 and MAX_SPEED 100 give 0.4 behind the 0.3
                // base bar, with the label "+10".
                GreenFill[0].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Speed + part.Speed) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_SPEED;
                LabelExtraPoints[0].text = "+"+part.Speed;
            }else
            {
                // A stat the part does not raise (zero or below) gets no green bar and no label,
                // so a reused popup keeps no earlier part's preview.
                GreenFill[0].fillAmount = 0;
                LabelExtraPoints[0].text = string.Empty;
            }
            if( part.Stamina > 0 )
            {
                GreenFill[1].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Stamina + part.Stamina) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA;

                LabelExtraPoints[1].text = "+" + part.Stamina;
            }
            else
            {
                GreenFill[1].fillAmount = 0;
                LabelExtraPoints[1].text = string.Empty;
            }
            if (part.Cardio > 0)
            {
                GreenFill[2].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Cardio + part.Cardio) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO;

                LabelExtraPoints[2].text = "+" + part.Cardio;
            }
            else
            {
                GreenFill[2].fillAmount = 0;
                LabelExtraPoints[2].text = string.Empty;
            }
            if (part.Strenght > 0)
            {
                GreenFill[3].fillAmount = (float)(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData.Strenght + part.Strenght) / (float)Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT;

                LabelExtraPoints[3].text = "+" + part.Strenght;
            }
            else
            {
                GreenFill[3].fillAmount = 0;
                LabelExtraPoints[3].text = string.Empty;
            }

        }
    }

    public void BuyButtonClicked()
    {
        // Reports confirmation to the caller before hiding; the panel and Instance stay alive, and
        // only the alpha drops to 0.
        _delegate.popupDismissedWithConfirmation(true);
        gameObject.GetComponent<UIPanel>().alpha = 0;
    }

    public void CloseButtonClicked()
    {
        // Unlike the buy path, closing plays a menu sound before reporting false.
        Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

        _delegate.popupDismissedWithConfirmation(false);
        gameObject.GetComponent<UIPanel>().alpha = 0;
    }
}
