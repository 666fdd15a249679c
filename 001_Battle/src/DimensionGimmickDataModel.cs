/// <summary>
/// Empty subclass; all of its fields come from BaseQuestGimmickDataModel.
/// </summary>
public class DimensionGimmickDataModel : BaseQuestGimmickDataModel
{
}
