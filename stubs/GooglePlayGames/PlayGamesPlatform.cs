// Stand-in for Google Play Games (PlayGamesPlatform): no Play services on this machine; Activate makes it Social.Active, and its user's sign-in always fails.
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayGamesPlatform : ISocialPlatform
{
	static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
	public ILocalUser localUser { get; } = new Social.Local();
	public static PlayGamesPlatform Activate() { Social.Active = instance; return instance; }
	public void ShowAchievementsUI() { }
	public void SignOut() { }
}
