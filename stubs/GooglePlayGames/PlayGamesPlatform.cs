// Stand-in for Google Play Games (PlayGamesPlatform): no Play services on this machine; activation and sign-out only keep the platform's state.
public class PlayGamesPlatform
{
	static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
	bool activated;
	public static PlayGamesPlatform Activate() { instance.activated = true; return instance; }
	public void SignOut() { activated = false; }
}
