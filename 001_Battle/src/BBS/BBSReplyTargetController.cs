/*
 * Fills one bulletin-board post view from a BBSBaseData record and wires its buttons. SetData
 * starts a coroutine that stores the record, writes the text fields, splits the content into
 * plain-text clones and link buttons, and then loads the poster's icon from an asset bundle. The
 * button subscriptions in Start are made only when a LongTap is assigned. They read the stored
 * bbsData, so each click acts on the record set most recently. The long-tap listener saves the
 * balloon's visibility before the manager resets balloons, and the balloon button uses that saved
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Text.RegularExpressions;

namespace BBS
{
	public class BBSReplyTargetController : MonoBehaviour 
	{
		[SerializeField] GameObject ReplyLinkButtonPrefab;
		[SerializeField] GameObject ReportPopupPrefab;
		[SerializeField] public GameObject PostBalloonBtnObject;

		[SerializeField] LimitingDistanceClick UserProfielButton;
		[SerializeField] LimitingDistanceClick BalloonButton;
		[SerializeField] LimitingDistanceClick FavoriteButton;
		[SerializeField] LimitingDistanceClick ReportButton;
		[SerializeField] LimitingDistanceClick UrlCopyButton;
		[SerializeField] LimitingDistanceClick MoviewButton;

		[SerializeField] UIAssetLoadController UserIconLoader;

		[SerializeField] Text UserNameText;
		[SerializeField] Text PostDateText;
		[SerializeField] Text PostTimeText;
		[SerializeField] Text DetailText;
		[SerializeField] Text FavoriteText;
		[SerializeField] Text MRText;
		[SerializeField] protected Text TitleText;
		[SerializeField] Text ID;
		[SerializeField] protected Image CategoryIcon;

		[SerializeField] BBSCategoryIconController IconController;

		BBSBaseData bbsData;

		bool prevBaloonActive; //前まで風船が出ているか

		Material mat;

		private const int _maxContentViewStrNum = 20;

		List<GameObject> TextAreaObjList = new List<GameObject>();
		[SerializeField]LongTap longTap;

		/// <summary>
		/// Favorite counts above this are shown as the capped string, so 9999 shows "9999" and
		/// 10000 shows "9999+".
		/// </summary>
		const int _maxCount = 9999;
		const string _maxCountStr = "9999+";

		void Start()
		{
			if(longTap != null)
			{
				SetButtonEvent();
			}
		}

		void SetButtonEvent()
		{
			// Each Where drops clicks made while two or more touches are down or Escape is held.
			// First().Repeat() takes one accepted click and then subscribes again.
			UserProfielButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
			{
				Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(bbsData.user_id, PROFIEL_TYPE.NORMAL, "");
			});

			// The balloon is set to the opposite of the state saved by the last long tap, not the
			// state left after the reset.
			BalloonButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
			{
				Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
				PostBalloonBtnObject.SetActive(!prevBaloonActive);
			});

			FavoriteButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
			{
				AddFavorite();
			});

			ReportButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
			{
				CreateReportPopup();
			});

			UrlCopyButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
			{
				// The link combines the manager's current quest, difficulty, event and story with
				// this post's id.
				BBSLinkCreater.CreateLinkAndCopy(Singleton<BBSManager>.Instance.QuestID, (int)Singleton<BBSManager>.Instance.QuestType,
					Singleton<BBSManager>.Instance.DifficultyID, (int)Singleton<BBSManager>.Instance.EventType, Singleton<BBSManager>.Instance.StoryID, bbsData.id, 0);
			});
			MoviewButton.OnClick.AsObservable().Where(_ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);}).First().Repeat().Subscribe(_ =>
				{
					Singleton<BBSManager>.Instance.CreateWebView(bbsData.movie_url);
					Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
				});
			// The visibility must be read before ResetReplyBalloonButton runs, or the balloon
			// button would see the reset state instead.
			longTap.onTap.AddListener((Vector2 vec) =>
				{
					prevBaloonActive = PostBalloonBtnObject.GetActive();
					Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
				});

		}

		/// <summary>
		/// canLinkButtonEvent is passed on to every link button built from the content.
		/// </summary>
		public void SetData(BBSBaseData data,bool canLinkButtonEvent = true)
		{
			StartCoroutine(SetDataCoroutine(data,canLinkButtonEvent));
		}

		System.Collections.IEnumerator SetDataCoroutine(BBSBaseData data,bool canLinkButtonEvent)
		{
			bbsData = data;
			UserNameText.text = data.user_name;
			// Index 0 holds the date string and index 1 the time string.
			List<string> timeData = BBSReplyListController.ConvertTimeData(data.post_time);
			PostDateText.text = timeData[0];
			PostTimeText.text = timeData[1];
			DetailText.text = data.content;

			SetDetailText(data.content,canLinkButtonEvent);

			FavoriteText.text = data.favorite_count <= _maxCount ? data.favorite_count.ToString() : _maxCountStr;
			MRText.text = data.user_multi_rank.ToString();
			TitleText.text = data.title;
			ID.text = data.content_id.ToString();
			CategoryIcon.sprite = IconController.SetCategoryIcon(data.content_category);

			LoadImage();

			// When no movie button is assigned, the coroutine ends here; the icon load has already
			// started.
			if(MoviewButton == null)
			{
				yield break;
			}

			// Only an exactly empty url hides the movie button; any other value, null included,
			// shows it.
			if(data.movie_url == string.Empty)
			{
				MoviewButton.gameObject.SetActive(false);
			}else
			{
				MoviewButton.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Rebuilds the content area: earlier pieces are destroyed, and each non-empty piece from
		/// ConvertText becomes a link button or a clone of DetailText, in order, under DetailText's
		/// parent.
		/// </summary>
		void SetDetailText(string detail,bool canButtonEvent)
		{
			ResetDetailText();
			string[] SeparatedTexts = BBSLinkCreater.ConvertText(detail);

			// The lazy pattern matches "@@bbs@" up to the nearest following "@@", so
			// "@@bbs@a@@b@@" matches "@@bbs@a@@".
			string pattern ="@@bbs@.*?@@";
			Regex regex= new Regex(pattern,RegexOptions.IgnoreCase);
			foreach(var i in SeparatedTexts)
			{
				if(string.IsNullOrEmpty(i))
				{
					continue;
				}

				var match = regex.Match(i);
				// The match may sit anywhere in the piece, and the link button receives only the
				// matched part. IndexOf is case-sensitive, so an "@@BBS@" match found by the
				// case-insensitive regex stays plain text.
				if(match.Success && match.Value.IndexOf("@@bbs@") == 0)
				{
					
					GameObject linkButton = Instantiate(ReplyLinkButtonPrefab);
					linkButton.transform.SetParent(DetailText.gameObject.transform.parent);
					Singleton<GameUIManager>.Instance.InitRectTransform(linkButton,Vector3.one);
					linkButton.GetComponent<BBSLinkButtonController>().SetData(match.Value,canButtonEvent);
					TextAreaObjList.Add(linkButton);
					
				}else
				{
					GameObject obj = Instantiate(DetailText.gameObject);
					obj.transform.SetParent(DetailText.gameObject.transform.parent);
					Singleton<GameUIManager>.Instance.InitRectTransform(obj,Vector3.one);
					// DetailText is inactive after the first call, so clones copy that state and
					// must be switched on here.
					obj.SetActive(true);
					obj.GetComponent<Text>().text = i;
					TextAreaObjList.Add(obj);
				}
			}
			// The original DetailText serves only as a template and stays hidden.
			DetailText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Without this, each SetData call would add another full set of pieces below the old ones.
		/// </summary>
		void ResetDetailText()
		{
			foreach(var i in TextAreaObjList)
			{
				Destroy(i);
			}
			TextAreaObjList.Clear();
		}

		void LoadImage()
		{
			UserIconLoader.GetComponent<RawImage>().material = null;
			// The id is padded to four digits: 7 gives "pe0007_tex", while 12345 stays
			// "pe12345_tex".
			string iconID = string.Format("{0:D4}",bbsData.user_icon_id);

			UserIconLoader.DestroyAssetLoadParentObj();

			// Passing a null alpha path selects the single-texture coroutine.
			LoadWithAlpha("/Image/icon/User2/pe" + iconID + "_tex", null);
		}

		void AddFavorite()
		{
			Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.Favorite,BBSBaseData.GetFavoriteData(bbsData));
		}

		/// <summary>
		/// The popup is parented beside the header, reset to zero position and size delta, and
		/// given the current post.
		/// </summary>
		void CreateReportPopup()
		{
			GameObject obj = Instantiate(ReportPopupPrefab);
			obj.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
			var _rect = obj.GetComponent<RectTransform>();
			_rect.localPosition = Vector3.zero;
			_rect.localScale = Vector3.one;
			_rect.sizeDelta = Vector2.zero;
			obj.GetComponent<BBSReportPopupController>().SetData(bbsData,true);
		}
		/// <summary>
		/// The image is cleared and hidden, and a loading object is shown until the chosen
		/// coroutine removes it.
		/// </summary>
		public void LoadWithAlpha(string FilePath, string alphaPath)
		{
			InitTex();
			
			UserIconLoader.MakeAssetLoadingObj(UserIconLoader.LoadUIsize, UserIconLoader.transform);

			if(alphaPath != null){
				StartCoroutine(LoadWithAlphaCoroutine(FilePath, alphaPath));
			}else{
				StartCoroutine(LoadWithAlphaCoroutine(FilePath));
			}
		}
		
		/// <summary>
		/// Both loads run at the same time. The image is shown only after both callbacks have
		/// fired.
		/// </summary>
		private System.Collections.IEnumerator LoadWithAlphaCoroutine(string FilePath, string alphaPath)
		{
			bool isColorEnd = false;
			bool isAlphaEnd = false;
			
			StartCoroutine(LoadCoroutine(FilePath, false, (bool result) => {
				isColorEnd = true;
			}));
			
			StartCoroutine(LoadCoroutine(alphaPath, true, (bool result) => {
				isAlphaEnd = true;
			}));

			while(isColorEnd == false || isAlphaEnd == false){ 
				yield return 0;
			}

			UserIconLoader.DestroyAssetLoadParentObj();
			
			SetEndTexColor();
		}
		
		private System.Collections.IEnumerator LoadWithAlphaCoroutine(string FilePath)
		{
			bool isColorEnd = false;
			
			StartCoroutine(LoadCoroutine(FilePath, false, (bool result) => {
				isColorEnd = true;
			}));

			while(isColorEnd == false){ 
				yield return 0;
			}

			UserIconLoader.DestroyAssetLoadParentObj();
			
			SetEndTexColor();
		}
		
		/// <summary>
		/// Polls until the request finishes. A timeout starts a retry and waits for it, while other
		/// errors are not retried. The callback receives this request's own outcome, so a timeout
		/// reports false even when the retry succeeds.
		/// </summary>
		private System.Collections.IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action<bool> endAction){
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath)){
				while(!nr.IsDone){
					yield return 0;
				}
				
				if( nr.Error == null ){
					SetTex(nr.AssetBundle, isAlpha);
				}else{
					if( nr.isTimeout )
					{
						yield return StartCoroutine( LoadCoroutine( filePath, isAlpha, null ) );
					}
				}
				if( endAction != null ){
					endAction( nr.Error == null );
				}
			}
		}

		/// <summary>
		/// The image stays disabled while loading so that an empty texture is not drawn;
		/// SetEndTexColor enables it again.
		/// </summary>
		private void InitTex(){
			RawImage rImg = UserIconLoader.GetComponent<RawImage>();
			if( rImg != null ){
				rImg.texture = null;
				rImg.enabled = false;
			}
		}

		private void SetEndTexColor(){
			RawImage rImg = UserIconLoader.GetComponent<RawImage>();
			if( rImg != null ){
				rImg.enabled = true;
			}
		}
		
		private void SetTex( Object asset, bool isAlpha)
		{
			RawImage rImg = UserIconLoader.GetComponent<RawImage>();
			SetTex2D(asset, rImg, isAlpha);
		}

		/// <summary>
		/// The color texture always goes on the RawImage. The material is changed only when the
		/// image and mat both have one: color goes to _MainTex and alpha to _AlphaTex.
		/// </summary>
		private void SetTex2D( Object asset, RawImage img, bool isAlpha ){
			if( isAlpha == false ){
				img.texture = (Texture2D)asset;
			}
			
			if(img.material != null && mat != null){
				
				if( isAlpha == false ){
					mat.SetTexture( "_MainTex", (Texture2D)asset );
				}else{
					mat.SetTexture( "_AlphaTex", (Texture2D)asset );
				}
				
				img.material = mat;
			}
		}
	}
}
