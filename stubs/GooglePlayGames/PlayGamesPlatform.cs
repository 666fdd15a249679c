// Stand-in for Google Play Games (PlayGamesPlatform): no Play services on this machine; Activate makes it Social.Active, and its user's sign-in always fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayGamesPlatform : ISocialPlatform
{
	sealed class User : ILocalUser
	{
		public bool authenticated => false;
		public void Authenticate(Action<bool> callback) { Debug.Log("PlayGamesPlatform: Play services unavailable"); callback?.Invoke(false); }
	}

	static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
	public ILocalUser localUser { get; } = new User();
	public static PlayGamesPlatform Activate() { Social.Active = instance; return instance; }
	public void ShowAchievementsUI() { }
	public void SignOut() { }
}
