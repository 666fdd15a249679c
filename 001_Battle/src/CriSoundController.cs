/// <summary>
/// 再生中の音を管理するクラス
/// </summary>
public class CriSoundController : MonoBehaviourCustom {
}
