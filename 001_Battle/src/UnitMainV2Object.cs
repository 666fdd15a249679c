/// <summary>
/// Holds prefab references (the Pre fields) and the live instances made from them, so
/// UnitMainV2Instance can spawn panels and later find them again to destroy them. On destruction it
/// removes FeverTimeInfo and TutorialGuide, the instances that UnitMainV2Instance parents to the
/// shared canvas.
/// </summary>
public class UnitMainV2Object : Singleton<UnitMainV2Object>
{
	public UnityEngine.GameObject Parent;

	public UnityEngine.GameObject UnitChangeV2;

	public UnityEngine.GameObject UnitListV2;

	public UnityEngine.GameObject UnitDetailV2;

	public UnityEngine.GameObject CoverBg;

	public UnityEngine.GameObject TutorialCursol;

	public UnityEngine.GameObject TutorialGuide;

	public UnityEngine.GameObject FeverTimeInfo;

	public UnityEngine.GameObject TelopBaseSolo;

	public UnityEngine.GameObject UnitChangeV2Pre;

	public UnityEngine.GameObject UnitChangeV3Pre;

	public UnityEngine.GameObject UnitListV2Pre;

	public UnityEngine.GameObject UnitDetailV2Pre;

	public UnityEngine.GameObject TutorialGuidePre;

	public UnityEngine.GameObject CoverBgPre;

	public UnityEngine.GameObject UnitLvUpCanvasPre;

	public UnityEngine.GameObject TutorialCursolPre;

	public UnityEngine.GameObject FeverTimeInfoPre;

	protected override void OnDestroy()
	{
		if (FeverTimeInfo != null)
		{
			MonoBehaviourCustom.Destroy(FeverTimeInfo);
			FeverTimeInfo = null;
		}
		if (TutorialGuide != null)
		{
			MonoBehaviourCustom.Destroy(TutorialGuide);
			TutorialGuide = null;
		}
		// The cleanup runs before the base call, and both fields are nulled so nothing holds on to
		// destroyed objects.
		base.OnDestroy();
	}
}
