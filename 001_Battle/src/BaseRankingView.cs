/*
 * Displays one ranking row or record panel. Set stores a BaseData, Observe copies it into the
 * serialized Text and GameObject references, and a tap on TapButton passes the stored data to its
 * tapAction. Observe follows one of two paths: the empty-record panel, or the clear time, name,
 * rank and own-rank marker. For ranks 1 to 3, setRanking starts a CommonAssetLoader coroutine that
 * loads a rank icon under RankIconParent. Most references are null-checked, so a view can leave
 * unused parts unassigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BaseRankingView : MonoBehaviour {
	[SerializeField]
	public LimitingDistanceClick TapButton;

	[SerializeField]
	public Text ClearTimeText;

	[SerializeField]
	public Text NameText;

	[SerializeField]
	public Text RankText;

	[SerializeField]
	public GameObject RankSizeObj;

	[SerializeField]
	public GameObject RankIconParent;

	[SerializeField]
	public GameObject ActiveOutRankObj;

	[SerializeField]
	public CommonAssetLoader RankIconLoader;

	[SerializeField]
	public GameObject BlackPanel;

	[SerializeField]
	public Text NoRecordText;

	[SerializeField]
	public GameObject DeactiveRecordObj;

	[SerializeField]
	public GameObject MyRankingObj;

	/// <summary>
	/// The value last given to Set. Until Set runs it is null, and both Observe and taps do
	/// nothing.
	/// </summary>
	protected BaseData data;
	// Use this for initialization
	void Awake () {
		if (TapButton != null) {
			// A tap is dropped while two or more fingers touch the screen or while Escape is held,
			// so only a plain single tap reaches tap().
			TapButton.OnClick.AddListener(delegate {
				if (data == null){
					return;
				}
				if (Input.touchCount >= 2)
				{
					return;
				}
				else if (Input.GetKey(KeyCode.Escape))
				{
					return;
				}
				tap();
			});
		}
	}

	public void Set(BaseData data) {
		// Compares references only. The controller in this document reuses one object and changes
		// its fields, so the next Observe still sees those changes even when this returns early.
		if (this.data == data) {
			return;
		}
		this.data = data;
	}

	public virtual void Observe() {
		if (data == null) {
			return;
		}
		// The empty-record path runs only when NoRecordText is assigned. It shows the message and
		// the black panel, hides DeactiveRecordObj, and returns before any time or rank is
		// written.
		if (data.isEmptyRecord && NoRecordText != null) {
			NoRecordText.gameObject.SetActive(data.isEmptyRecord);
			NoRecordText.text = data.emptyRecordText;
			if (BlackPanel != null) {
				BlackPanel.SetActive (data.isEmptyRecord);
			}
			if (DeactiveRecordObj != null) {
				DeactiveRecordObj.SetActive (!data.isEmptyRecord);
			}
			return;
		}
		if (ClearTimeText != null) {
			// clearTime is a DateTime built from a duration, so a run of 83.456 seconds prints as
			// 01:23.45.
			ClearTimeText.text = data.clearTime.ToString ("mm:ss.ff");
		}
		if (NameText != null) {
			NameText.text = data.name;
		}
		setRanking (data);
		if (MyRankingObj != null) {
			MyRankingObj.SetActive (data.isMyRanking);
		}
	}

	void setRanking (BaseData _data) {
		if (RankText == null) {
			return;
		}
		RankText.text = _data.rank.ToString ();
		// The rank number shows only when isRankIn is set; otherwise ActiveOutRankObj is shown
		// instead.
		RankText.gameObject.SetActive (data.isRankIn);
		if (ActiveOutRankObj != null) {
			ActiveOutRankObj.SetActive (!data.isRankIn);
		}

		if (RankSizeObj == null) {
			return;
		}

		// Longer rank numbers are drawn smaller. For example, rank 12345 falls in the 10000 band
		// and is scaled to 0.7.
		float ratio = getRankingTextSize (_data.rank);
		RankSizeObj.transform.localScale = new Vector3(ratio, ratio, ratio);

		if (RankIconParent == null) {
			return;
		}
		// The icon parent is active only for ranks 1, 2 and 3. Rank 0, negative ranks and ranks of
		// 4 or more hide it.
		RankIconParent.SetActive (_data.rank <= 3 && _data.rank > 0);
		if (_data.rank <= 3 && _data.rank > 0) {
			// The asset number is the rank plus 4, padded to four digits, so rank 1 loads
			// /Production/UI/pu0005_pre.
			string path = string.Format("/Production/UI/pu{0:D4}_pre", _data.rank + 4);
			StartCoroutine(RankIconLoader.LoadAssetBundleObject(path, RankIconParent));
		}
	}

	float getRankingTextSize (int rank) {
		if (rank >= 100000) {
			return 0.6f;
		} else if (rank >= 10000) {
			return 0.7f;
		} else if (rank >= 1000) {
			return 0.8f;
		} else if (rank >= 100) {
			return 0.9f;
		} else {
			return 1f;
		}
	}

	void tap() {
		if (data == null) {
			return;
		}
		if (data.tapAction == null) {
			return;
		}
		// The sound plays only when a tapAction exists, right before the action receives the
		// stored data.
		Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", "ts0003");
		data.tapAction(data);
	}
	[Serializable]
	public class CommonAssetLoader {

		/// <summary>
		/// The loading indicator from the most recent load, shared by both load coroutines of this
		/// loader.
		/// </summary>
		private GameObject loadingObj;

		[SerializeField]
		private UIAssetLoadController loader;

		public IEnumerator LoadAssetBundleObject (string path, GameObject parent) {
			// A new load first destroys any indicator left from an earlier call. An empty path
			// then ends the load without creating a new one.
			if (loadingObj != null) {
				Destroy (loadingObj);
			}
			if (path == string.Empty) {
				yield break;
			}
			loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
			loadingObj = loader.MakeAssetLoadingObj (loader.LoadUIsize, parent.transform);
			// The coroutine polls once per frame until the response finishes. Only on success is
			// the asset instantiated under parent, at zero local position and unit scale.
			using (var res = Singleton<NetworkManager>.Instance.LoadAssetBundle (path) ) {
				while (!res.IsDone) {
					yield return null;
				}
				if(res.Error == null){
					var icon = Instantiate(res.AssetBundle as GameObject) as GameObject;
					icon.transform.SetParent (parent.transform);
					icon.transform.localPosition = Vector3.zero;
					icon.transform.localScale = Vector3.one;
				}
			}
			Destroy (loadingObj);
		}

		public IEnumerator LoadImage (string path, RawImage target) {
			// LoadImage creates its indicator once and afterwards only reactivates it. The target
			// is made transparent while loading and set back to white at the end.
			if (loadingObj == null) {
				loadingObj = loader.MakeAssetLoadingObjDontDestroyAtNotActive(loader.LoadUIsize, target.transform);
			} else {
				loadingObj.SetActive (true);
			}
			target.color = Color.clear;
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle (path)) {
				while (!response.IsDone) {
					yield return null;
				}
				if (response.Error == null && target != null) {
					target.texture = (response.AssetBundle as Texture2D);
				}
			}
			target.color = Color.white;
			loadingObj.SetActive (false);
		}
	}

	public class BaseData {
		public int rank;
		public string name;
		public DateTime clearTime;
		public UnityAction<BaseData> tapAction;
		public bool isEmptyRecord;
		public string emptyRecordText;
		public bool isRankIn;
		public bool isMyRanking;
	}
}
