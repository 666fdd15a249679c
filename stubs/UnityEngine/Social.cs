// Stand-in for Unity (UnityEngine): Social, the platform sign-in facade; the local user is never authenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
		void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		internal sealed class Local : ILocalUser
		{
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) { Debug.Log("Social: sign-in unavailable"); callback?.Invoke(false); }
		}
		sealed class Platform : ISocialPlatform
		{
			public ILocalUser localUser { get; } = new Local();
			public void ShowAchievementsUI() { }
		}
		public static ISocialPlatform Active { get; set; } = new Platform();
		public static ILocalUser localUser => Active.localUser;
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
	}
}
