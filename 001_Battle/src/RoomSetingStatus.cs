/*
 * Static room connection flags, which Init resets to false, plus a raid boss health-per-gauge
 * constant.
 */
using UnityEngine.UI;

public class RoomSetingStatus
{
    public const long RaidBossHealthPer1Gauge = 100000;
    public static bool IsRoomCreate = false;
    public static bool isDisconnect;
    public static bool IsFailedConnect;

    public static void Init()
    {
        IsRoomCreate = false;
        isDisconnect = false;
        IsFailedConnect = false;
    }
}
