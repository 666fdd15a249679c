/*
 * Callback signatures for request events. Redirect approval returns bool, download progress uses
 * int counts, upload progress uses long counts, and completion hands back the HTTPResponse.
 */
using BestHTTP.Extensions;
using BestHTTP.Forms;
using BestHTTP.Logger;
using System;
using UnityEngine;

namespace BestHTTP
{
	public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
	public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
