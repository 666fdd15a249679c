/// <summary>
/// Icon popup model holding whether the guild icon is unlocked, locked by default.
/// </summary>
public class GuildIconPopupModel : IconPopupModel
{
    public bool isUnlock = false;
}
