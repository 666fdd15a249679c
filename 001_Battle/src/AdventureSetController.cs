public class AdventureSetController : MonoBehaviourCustom
{
	public bool isCharaImage;
	public bool isCharaBattle;
	public bool isEffect;
	public bool isSe;
	public bool isMultipleVoice;
}
