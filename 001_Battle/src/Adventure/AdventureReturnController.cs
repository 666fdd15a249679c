using UnityEngine;

namespace Adventure
{
	public class AdventureReturnController : Singleton<AdventureReturnController>
	{
		/// <summary>
		/// The key starts with the user ID, so each user has separate return data.
		/// </summary>
		private string IdKey { get { return Singleton<UserDataController>.Instance.Id + "AdventureReturnId"; } }

		public bool GetData()
		{
			// A stored ID of 0 reads as no data, the same as a missing key.
			return PlayerPrefs.GetInt(IdKey, 0) != 0;
		}

		public void SetData(int scenarioId, int scenarioType)
		{
			PlayerPrefs.SetInt(IdKey, scenarioId);
			PlayerPrefs.Save();
		}

		public void DeleteData()
		{
			PlayerPrefs.DeleteKey(IdKey);
			PlayerPrefs.Save();
		}
	}
}
