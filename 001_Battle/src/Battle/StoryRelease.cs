/*
 * Converts each element of a JSON array to a string and stores it in nameList. Repeated Set calls
 * append to the list rather than replacing it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Battle
{
    public class StoryRelease {

		public List<string> nameList = new List<string> ();

		public void Set(JsonData json){
			for (int i = 0; i < json.Count; i++) {
				nameList.Add (json [i].ToString ());
			}
		}
	}
}
