/*
 * Reads user_id, mission_id and status from JSON by converting each value's string form with
 * Convert.ToInt64 or Convert.ToInt32.
 */
using System;
using UnityEngine;

public class UserZoneMissionData : BaseGameData
{

   public long userId { get; private set ;}
    public long missionId { get; private set; }

   public int status { get; private set ;}
  


public void Set( LitJson.JsonData json )
   {
      this.userId = Convert.ToInt64( json[ "user_id" ].ToString());
      this.missionId = Convert.ToInt64(json["mission_id"].ToString());
      this.status = Convert.ToInt32( json[ "status" ].ToString());

   }
}
