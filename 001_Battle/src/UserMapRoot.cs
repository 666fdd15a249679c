/*
 * Holds one map root number read from a bare JSON number and shifted up by one, so a value of 0
 * gives rootNo 1.
 */
using LitJson;
using System;

public class UserMapRoot : BaseGameData
{
    public long rootNo { get; private set; }
    public string key;

    /// <summary>
    /// セットイベント
    /// </summary>
    /// <param name="json">jsonデータ</param>
    public void Set(JsonData json)
    {
        rootNo = Convert.ToInt64(json.ToString()) + 1;
    }
}
