using UnityEngine;

namespace Adventure
{
	public class AdventureReturnController : Singleton<AdventureReturnController>
	{
		private string IdKey { get { return Singleton<UserDataController>.Instance.Id + "AdventureReturnId"; } }
		private string TypeKey { get { return Singleton<UserDataController>.Instance.Id + "AdventureReturnType"; } }

		public bool GetData()
		{
			return PlayerPrefs.GetInt(IdKey, 0) != 0;
		}

		public void SetData(int scenarioId, int scenarioType)
		{
			PlayerPrefs.SetInt(IdKey, scenarioId);
			PlayerPrefs.SetInt(TypeKey, scenarioType);
			PlayerPrefs.Save();
		}

		public void DeleteData()
		{
			PlayerPrefs.DeleteKey(IdKey);
			PlayerPrefs.DeleteKey(TypeKey);
			PlayerPrefs.Save();
		}
	}
}
