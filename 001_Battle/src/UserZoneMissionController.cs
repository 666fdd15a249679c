/*
 * Rebuilds a map from each JSON object key to its list of integer mission ids, and GetData looks
 * up one key's list. The Data dictionary is only created and cleared here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UserZoneMissionController : SuperDataController
{
	public Dictionary<string ,UserZoneMissionData> Data { get ; private set ;}
    public Dictionary<string, List<Int32>> missionData { get; private set; }

	void Awake()
	{
		Data = new Dictionary<string, UserZoneMissionData>();
        missionData = new Dictionary<string, List<Int32>>();
	}


	/// <summary>
	/// A null json keeps the previous contents, and non-object JSON leaves both maps empty. For
	/// example, {"5":[10,11]} stores "5" → [10, 11], with each element read through ToInt32.
	/// </summary>
	public override void SetData( LitJson.JsonData json )
	{
		if( json == null ) return;

		Data.Clear();

        missionData.Clear();
        lock (missionData)
        {
            if (json.IsObject)
            {
                foreach (var kvp in json.GetDictionary())
                {
                    List<int> missionIds = new List<int>();
                    missionData.Add(kvp.Key, missionIds);

                    for (int i=0; i<kvp.Value.Count; i++)
                    {
                        missionData[kvp.Key].Add(kvp.Value[i].ToInt32());
                    }

                }
            }

        }
	}


   /// <summary>
   /// Returns the stored list itself, so changes made by the caller show up in missionData. An
   /// unknown id gives null.
   /// </summary>
   public List<int> GetData( string id )
   {
       if( missionData.ContainsKey( id ))
       {
           return missionData[id];
       }

       return null;
   }

  

}
