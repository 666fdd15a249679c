namespace Guild
{
    /// <summary>
    /// ギルドレイド出撃ポイント選択
    /// </summary>
    public class GuildDeliveryPointPopupController : ScrollVirtualObjLineUpBase
    { }
}
