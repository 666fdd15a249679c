/*
 * Holds the creation and update times of a chat record and reports the seconds elapsed since
 * creation.
 */
using System;
using UniRx;

public class ChatDataModelBase{
	public DateTime createTime;
	public DateTime updatedTime;
	
	public float GetElapsedTime(){
		return (float)Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract(createTime).TotalSeconds;
	}
}
