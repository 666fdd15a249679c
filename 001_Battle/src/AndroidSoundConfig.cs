/*
 * Reads the device model from Android's Build.MODEL in Awake and, for one listed model only,
 * overrides the Atom buffering times on the assigned initializer; with no initializer nothing
 * runs.
 */
using UnityEngine;

public class AndroidSoundConfig : MonoBehaviour
{
	public class ConfigParam
	{
		public int BufferingTime;
		public int StartBufferingTime;
	}

	public CriWareInitializer Initializer;

	void Awake()
	{
		if(Initializer != null)
		{
			AndroidConfig();
		}
	}
	
	void AndroidConfig()
	{
		AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
		string modelName = build.GetStatic<string>("MODEL");
		setAndroidConfig(modelName);
	}

	void setAndroidConfig(string modelName)
	{
		if(modelName.CompareTo("SOT21") == 0)
		{
			Initializer.atomConfig.androidBufferingTime = 200;
			Initializer.atomConfig.androidStartBufferingTime = 150;
		}
	}
}
