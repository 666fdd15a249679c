/*
 * Exposes a push-notification plugin to Unity scripts on iOS by wrapping native functions linked
 * into the app binary, reached through DllImport with the "__Internal" library name. Each public
 * method checks the platform first and skips the native call when running in the macOS editor.
 * This lets the calls stay in shared scripts while testing in the editor.
 */
using System.Runtime.InteropServices;
using UnityEngine;

//iosのpush通知管理を行う
public static class PnotePluginIOS
{
	[DllImport ("__Internal", EntryPoint = "Initiallize_")]
	private	static	extern	void Initiallize_( string app_id, string secret );

	[DllImport ("__Internal", EntryPoint = "getGUID_")]
	private static extern string getGUID_();
	
	[DllImport ("__Internal", EntryPoint = "setGUID_")]
	private static extern void setGUID_( string guid );
	
	[DllImport ("__Internal", EntryPoint = "setNOAHID_")]
	private static extern void setNOAHID_( string noah_id );
	
	[DllImport ("__Internal", EntryPoint = "registDevice_")]
	private static extern void registDevice_();
	
	[DllImport ("__Internal", EntryPoint = "hoge_")]
	private static extern void hoge_();
	
	[DllImport ("__Internal", EntryPoint = "unregistDevice_")]
	private static extern void unregistDevice_();
	
	[DllImport ("__Internal", EntryPoint = "getDeviceToken_")]
	private static extern string getDeviceToken_();
	
	
	public static void Initiallize( string app_id, string secret ) {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			Initiallize_( app_id, secret );
		}
	}
	
	/// <summary>
	/// Only logs the GUID fetched from the native side and returns nothing to the caller.
	/// </summary>
	public static void get() {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			Debug.Log( getGUID_() );
		}
	}
	
	public static void setGuidId( string guid ) {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			setGUID_( guid );
		}
	}
	
	public static void setNoahId( string noah_id ) {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			setNOAHID_( noah_id );
		}
	}
	
	public static void registDevice() {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			registDevice_();
		}
	}

	public static void hoge() {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			hoge_();
		}
	}
	
	public static void unregistDevice() {
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			unregistDevice_();
		}
	}
	
	public static string getDeviceToken() {
		// Starts empty, so the macOS editor gets an empty string instead of making a native call.
		string str = string.Empty;
		if( Application.platform != RuntimePlatform.OSXEditor ) {
			str = getDeviceToken_();
		}
		return str;
	}
}
