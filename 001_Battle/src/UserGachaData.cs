/*
 * Holds one user's gacha record, filled only through Set since every setter is private. Numeric
 * fields are parsed from each value's string form, so both JSON numbers and numeric strings work;
 * timestamps stay as received text.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// ユーザーのガチャデータ
/// </summary>
public class UserGachaData : BaseGameData
{	
	public long    userId { get; private set; }
    public int     gachaId { get; private set; }
    public int     drawType { get; private set; }
    public int     challengeCount { get; private set; }
    public string  created_time { get; private set; }
    public string  updated_time { get; private set; }
	
	public void Set( JsonData json )
	{
		// A non-numeric value makes Convert throw, leaving earlier fields updated and later ones
		// unchanged.
		userId 		   = System.Convert.ToInt64 ( json [ "user_id" ].ToString() );
        gachaId 	   = System.Convert.ToInt32 ( json [ "gacha_id" ].ToString() );
        drawType 	   = System.Convert.ToInt32 ( json [ "draw_type" ].ToString() );
        challengeCount = System.Convert.ToInt32 ( json [ "challenge_count" ].ToString() );
		created_time   = json [ "created_time" ].ToString ();
		updated_time   = json [ "updated_time" ].ToString ();
	}	 
}
