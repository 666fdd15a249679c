/*
 * Runs job-craft load and server steps as coroutines that disable the back button, do their work,
 * call endAction on success and, outside the tutorial, re-enable the back button.
 * JobcraftInitConnect only loads the locally saved board choice; GetGiftConnect and
 * ResetConnectCoroutine send requests and wait on them frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JobcraftConnectController : Singleton<JobcraftConnectController> {

	public IEnumerator JobcraftInitConnect(Action endAction){
		// Waits one frame before loading.
		yield return 0;
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		SingletonMonoBehaviour<JobcraftDataManager>.Instance.LoadCraftBoardData();//DataLoad
		// endAction runs before the tutorial check, so a callback that sets isTutorial keeps the
		// back button disabled.
		endAction();
		if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial == false) {
			// BackBottonManager起動
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	// ジョブクラフト ギフト受取
	public IEnumerator GetGiftConnect(int jobCategory, int giftId, Action endAction)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		Dictionary<string, string> queryParams = new Dictionary<string, string>();
		queryParams.Add("jid", jobCategory.ToString());
		queryParams.Add("gid", giftId.ToString());
		using (var NetWorkResultData = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/job_craft/gift/take", queryParams)) {
			while (!NetWorkResultData.IsDone) {
				yield return 0;
			}
			// endAction runs only when the request finished without error; the back button is
			// restored either way.
			if(NetWorkResultData.Error == null){
				endAction();
			}
		}
		if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial == false) {
			// BackBottonManager起動
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
	}

	public void ResetConnect(Action endAction){
		StartCoroutine (ResetConnectCoroutine (endAction));
	}
	public IEnumerator ResetConnectCoroutine(Action endAction)
	{
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();

		Dictionary<string, string> queryParams = new Dictionary<string, string>();
		string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/job_craft/reset";

		using (var NetWorkResultData = Singleton<NetworkManager>.Instance.Download(url, queryParams)) {
			while (!NetWorkResultData.IsDone) {
				yield return 0;
			}
			if(NetWorkResultData.Error == null){
				endAction();
			}
		}
		// The loading window is removed whether or not the reset succeeded.
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
	}
}
