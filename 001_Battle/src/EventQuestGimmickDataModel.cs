/// <summary>
/// Empty subclass carrying only the inherited BaseQuestGimmickDataModel fields.
/// </summary>
public class EventQuestGimmickDataModel : BaseQuestGimmickDataModel
{
}
