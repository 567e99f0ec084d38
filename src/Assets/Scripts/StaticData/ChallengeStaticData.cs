/// <summary>
/// A challenge description whose prepared title and description localize their ids and then fill in
/// placeholders: %d gets the special parameter, {1} the additional one and {2} the CAT one.
/// Placeholders missing from the text are left as they are.
/// </summary>
public class ChallengeStaticData
{
    public ChallengeType ChallengeType;
    public string TitleLocalizationId;
    public string DescriptionLocalizationId;
    public int DescriptionLocalizationSpecialParameter;
    public int DescriptionLocalizationAdditionalParameter;
    public int DescriptionLocalizationAdditionalCATParameter;
    public int CashReward;
    public int Icon;

    public string TitlePrepared
    {
        get
        {
            // Replacement happens after localization, so the localized text must contain the
            // placeholders; a text with %d and a parameter of 3 shows 3.
            return Localization.Localize(TitleLocalizationId)
                .Replace("%d", DescriptionLocalizationSpecialParameter.ToString())
                .Replace("{1}", DescriptionLocalizationAdditionalParameter.ToString())
                .Replace("{2}", DescriptionLocalizationAdditionalCATParameter.ToString());
        }
    }


    public string DescriptionPrepared
    {
        get
        {
            return Localization.Localize(DescriptionLocalizationId)
                .Replace("%d", DescriptionLocalizationSpecialParameter.ToString())
                .Replace("{1}", DescriptionLocalizationAdditionalParameter.ToString())
                .Replace("{2}", DescriptionLocalizationAdditionalCATParameter.ToString());
        }
    }
}
