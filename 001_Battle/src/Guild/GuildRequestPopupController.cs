/*
 * Runs a Unity guild-browsing screen with three list modes: server-recommended guilds, the user's
 * pending join requests, and search results. Each mode loads a JSON array from the server into one
 * of two shared lists, then calls MakeList to rebuild the scroll content from that list and
 * NowListType. Recommended and search results share GuildRecommendDataList, so any fetch clears
 * both lists before filling one. Confirmation popups lead to coroutines that join, apply, or
 * cancel, and then redraw the list from the response. Every step pushes or pops handlers on the
 * BackButtonManager, and the screen only behaves if those calls stay in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
	/// <summary>
	/// Each network coroutine follows the same pattern: disable the back button, show the small
	/// loading window, poll until the response is done, rebuild, then restore both.
	/// </summary>
	public class GuildRequestPopupController : MonoBehaviourCustom
	{
		/// <summary>
		/// Endpoint paths are relative; every request adds GetServerProgramPath() in front of them.
		/// </summary>
		private const string guildRecommendUrl = "api/guild/recommend";
		private const string guildRequestListUrl = "api/guild/request/list/user";
		private const string guildSearchListUrl = "api/guild/search";
		private const string guildCancelRequestUrl = "api/guild/request/delete";
		private const string guildRequestUrl = "api/guild/request/join";
		/// <summary>
		/// Rows per page in the paged modes (Applying and Search); the row loops also stop after 20
		/// rows.
		/// </summary>
		private const int maxNum = 20;

		public GameObject ListBase;
		public GameObject SearchPopup;
		public Button GuildCreateBtn;
		public Button GuildSearchBtn;
		public Button ApplyinGuildBtn;
		public Scrollbar scroll_bar;
		public GameObject NonGuildRequestObj;
		public Text PopupTitleText;
		public GameObject Content;
		/// <summary>
		/// Chooses the MakeList branch and the back-button behaviour: back from Recommend leaves
		/// the scene, back from any other mode returns to Recommend.
		/// </summary>
		public GuildRequestListType NowListType;
		/// <summary>
		/// Holds either recommended guilds or search results, depending on the last fetch; MakeList
		/// reads it in both the Recommend and Search cases.
		/// </summary>
		public List<GuildData> GuildRecommendDataList = new List<GuildData>();
		/// <summary>
		/// Holds the user's pending join requests; only the Applying case of MakeList reads it.
		/// </summary>
		public List<GuildRequestData> GuildRequestDataList = new List<GuildRequestData>();
		public GameObject PageNumObj;
		public Text PageNumText;
		public Button RightBtn;
		public Button LeftBtn;
		/// <summary>
		/// Used by the join coroutines to rerun the same search after a join in Search mode; it is
		/// not assigned anywhere in this class.
		/// </summary>
		public SearchData search_data;
		/// <summary>
		/// Zero-based page index shared by the Applying and Search modes; MakeList clamps it only
		/// from above.
		/// </summary>
		int nowPageNum;
		bool isMake;
		public GameObject GuildCreateLockObj;
		public Animator SceneAnim;

		/// <summary>
		/// Coroutine entry point: loads the recommended list first, then wires the buttons and back
		/// handling, so nothing here is clickable before the first list exists.
		/// </summary>
		public IEnumerator Init()
		{
			// The lock overlay appears when the user has not unlocked guild creation; the click
			// handler below checks the same flag again.
			if (!Singleton<GameDataManager>.Instance.userData.release_guild_create) GuildCreateLockObj.SetActive(true);
			yield return StartCoroutine(GetRecommendData());

			// Every button stream drops clicks made with two or more touches or while Escape is
			// held, and AddTo ties each subscription to this component's lifetime.
			GuildCreateBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					// Unlocked users get the create popup; locked users get a popup showing the
					// creation conditions from the server config.
					if (Singleton<GameDataManager>.Instance.userData.release_guild_create) MakeGuildCreatePopup();
					else MakeCreateTermsPopup();

				})
				.AddTo(this);

			GuildSearchBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					MakeGuildSearchPopup();
				})
				.AddTo(this);

			ApplyinGuildBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					// The mode is set before the fetch because GetRequestData passes NowListType
					// straight to MakeList.
					NowListType = GuildRequestListType.Applying;
					StartCoroutine(GetRequestData());
					SetBackEvent();
				})
				.AddTo(this);

			RightBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					// Paging only changes the index and redraws from the lists already loaded.
					// MakeList clamps an index that runs past the last page, e.g. 3 becomes 2 when
					// there are 3 pages.
					nowPageNum++;
					MakeList(NowListType);
				})
				.AddTo(this);

			LeftBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					nowPageNum--;
					MakeList(NowListType);
				})
				.AddTo(this);

			// This scene-exit handler is removed at once by SetBackEvent's DeleteLastEvent, which
			// replaces it with the mode-aware handler.
			Singleton<BackButtonManager>.Instance.SetEvent(this,
				() => 
				{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
				});
			// After this call, the screen's most recent back handler follows NowListType.
			SetBackEvent();
		}

		/// <summary>
		/// Replaces the last registered back handler rather than adding one, so calling it again
		/// after each fetch keeps a single handler for this screen.
		/// </summary>
		public void SetBackEvent()
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEvent(this,
				() => 
				{
					// From a sub-list (Applying or Search), back resets the mode before
					// refetching, so the reloaded data renders as Recommend.
					if (NowListType == GuildRequestListType.Recommend) Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
					else
					{
						NowListType = GuildRequestListType.Recommend;
						StartCoroutine(GetRecommendData());
					}
				});
		}

		/// <summary>
		/// Fetches recommended guilds into GuildRecommendDataList and redraws with the current
		/// NowListType. Callers set the mode to Recommend when they want that view.
		/// </summary>
		IEnumerator GetRecommendData()
		{
			// Both lists are cleared, so a mode that reads the other list shows an empty state
			// until its own fetch runs.
			GuildRequestDataList.Clear();
			GuildRecommendDataList.Clear();

			// Back input stays off until the response is handled. A back press during loading
			// would change NowListType while this coroutine is still rendering.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildRecommendUrl))
			{
				while (!nr.IsDone) yield return 0;
				{
					lock (GuildRecommendDataList)
					{
						// A missing, null or non-array "recommend" value leaves the list empty,
						// and MakeList then shows the "none" message.
						if (nr.JsonData["data"].KeyExists("recommend") && nr.JsonData["data"]["recommend"] != null && nr.JsonData["data"]["recommend"].IsArray)
						{
							for (int i = 0; i < nr.JsonData["data"]["recommend"].Count; i++)
							{
								GuildData data = new GuildData();
								data.Set(nr.JsonData["data"]["recommend"][i]);
								GuildRecommendDataList.Add(data);
							}
						}
					}
					// The list is rebuilt only after every item is parsed; MakeList reads the
					// whole list synchronously.
					MakeList(NowListType);
					SetBackEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				}
			}
		}

		/// <summary>
		/// Fetches the user's pending join requests into GuildRequestDataList. It does not touch
		/// the back handler, because the Applying button already calls SetBackEvent itself.
		/// </summary>
		IEnumerator GetRequestData()
		{
			GuildRequestDataList.Clear();
			GuildRecommendDataList.Clear();

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildRequestListUrl))
			{
				while (!nr.IsDone) yield return 0;
				{
					lock (GuildRequestDataList)
					{
						if (nr.JsonData["data"].KeyExists("request") && nr.JsonData["data"]["request"] != null && nr.JsonData["data"]["request"].IsArray)
						{
							for (int i = 0; i < nr.JsonData["data"]["request"].Count; i++)
							{
								GuildRequestData data = new GuildRequestData();
								data.Set(nr.JsonData["data"]["request"][i]);
								GuildRequestDataList.Add(data);
							}
						}
					}
					MakeList(NowListType);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				}
			}
		}

		/// <summary>
		/// Runs a guild search, puts the results into GuildRecommendDataList, closes the search
		/// popup `pop`, and redraws with NowListType, which the Search case of MakeList expects.
		/// </summary>
		public IEnumerator GetSearchData(SearchData data, GameObject pop)
		{
			GuildRequestDataList.Clear();
			GuildRecommendDataList.Clear();

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// Removes the back handler registered last (the search popup's or a caller's
			// placeholder) before SetBackEvent installs the screen handler again at the end.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			Dictionary<string , string> QueryParams = new Dictionary<string , string> ();
			QueryParams.Add ("name", data.name);
			// An empty name is sent with name_flag "-1" and a non-empty one with "1". Policy,
			// active time and approve are always sent as their ToString values.
			if (data.name.Length < 1)
			{
				QueryParams.Add ("name_flag", "-1");
			}
			else
			{
				QueryParams.Add ("name_flag", "1");
			}

			QueryParams.Add ("policy", data.policy.ToString());
			QueryParams.Add ("active_time", data.active_time.ToString());
			QueryParams.Add ("approve", data.approve.ToString());

			// This request carries query parameters, unlike the two list fetches above.
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildSearchListUrl, QueryParams)) 
			{
				while (!nr.IsDone) yield return 0;
				{
					lock (GuildRecommendDataList)
					{
						if (nr.JsonData["data"].KeyExists("search_result") && nr.JsonData["data"]["search_result"] != null && nr.JsonData["data"]["search_result"].IsArray)
						{
							for (int i = 0; i < nr.JsonData["data"]["search_result"].Count; i++)
							{
								GuildData gData = new GuildData();
								gData.Set(nr.JsonData["data"]["search_result"][i]);
								GuildRecommendDataList.Add(gData);
							}
						}
					}
					// The popup is destroyed only after the results arrive, so it stays visible
					// while loading.
					Destroy(pop);
					MakeList(NowListType);
					SetBackEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				}
			}
		}

		/// <summary>
		/// Both creators instantiate a prefab from GuildObjects under the UI canvas and hand it
		/// this controller, so the popup can call back into it.
		/// </summary>
		void MakeGuildCreatePopup()
		{
			GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildCreatePre);
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			obj.GetComponent<GuildCreatePopupController>().Init(this);
		}

		void MakeGuildSearchPopup()
		{
			GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.GuildSearchPre);
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			obj.GetComponent<GuildSearchPopupController>().Init(this);
		}

		/// <summary>
		/// Rebuilds the scroll content synchronously from the list that matches `type`. It sets the
		/// empty-state text, the title and the paging controls, then instantiates one ListBase row
		/// per visible item.
		/// </summary>
		public void MakeList(GuildRequestListType type)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			isMake = true;
			// GetComponentsInChildren also returns Content's own transform and deeper descendants.
			// The name check below keeps Content itself. Destroy is deferred, and the array is
			// taken before any new rows exist.
			Transform[] childa = Content.transform.GetComponentsInChildren<Transform>();
			foreach (Transform chil in childa)
			{
				if (chil.name == "Content") continue;
				Destroy(chil.gameObject);
			}

			// A value of 1 scrolls back to the top on every rebuild.
			scroll_bar.value = 1;
			switch (type)
			{
				case GuildRequestListType.Applying:
					NonGuildRequestObj.GetComponent<Text>().text = "申請中の"+GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"はありません。";
					PageNumText.text = string.Empty;
					PopupTitleText.text = "申請中"+GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name;
					int page = 1;
					// Page count with an empty page guard: 45 items gives 45/20+1 = 3, 40 gives
					// 40/20 = 2, and 0 gives 0/20+1 = 1, so "1/1" shows even when the list is
					// empty.
					if (GuildRequestDataList.Count % maxNum > 0 || GuildRequestDataList.Count < maxNum)
					{
						page = GuildRequestDataList.Count / maxNum + 1;
					}
					else
					{
						page = GuildRequestDataList.Count / maxNum;
					}

					// An index past the last page, e.g. after a list shrinks from 3 pages to 2, is
					// pulled back to the last page (index 1).
					if (nowPageNum >= page)
					{
						nowPageNum = page - 1;
					}

					PageNumText.text = (nowPageNum + 1).ToString () + "/" + page;

					// With 20 or fewer items both arrows are disabled. Otherwise the first page
					// disables Left and the last page disables Right.
					if(GuildRequestDataList.Count > maxNum)
					{
						if(nowPageNum == 0)
						{
							LeftBtn.interactable = false;
							RightBtn.interactable = true;
						}
						else if(nowPageNum+1 == page)
						{
							LeftBtn.interactable = true;
							RightBtn.interactable = false;
						}
						else
						{
							LeftBtn.interactable = true;
							RightBtn.interactable = true;
						}
					}
					else
					{
						LeftBtn.interactable = false;
						RightBtn.interactable = false;
					}

					PageNumObj.SetActive (true);

					if(GuildRequestDataList.Count > 0)
					{
						NonGuildRequestObj.SetActive (false);
					}
					else
					{
						NonGuildRequestObj.SetActive (true);
					}

					int d = 0;
					// Rows run from nowPageNum*20 for up to 20 items; with 45 items, page index 1
					// shows items 20 through 39 and index 2 shows 40 through 44.
					for (int i = nowPageNum * maxNum; i < GuildRequestDataList.Count; i++)
					{
						if (d > 19) break;
						GameObject obj = Instantiate (ListBase);
						obj.transform.SetParent (Content.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
						// Request rows get a null guild and the CancelRequest type, so each row
						// works on a GuildRequestData.
						obj.GetComponent<GuildRequestListBaseController>().Init (this, null, GuildRequestDataList [i], GuildType.CancelRequest);
						d++;
					}

					break;
				// Recommend mode hides the page controls and shows every item on one page, with no
				// 20-row limit.
				case GuildRequestListType.Recommend:
					NonGuildRequestObj.GetComponent<Text>().text = "おすすめの"+GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"はありません。";
					PageNumObj.SetActive (false);
					PopupTitleText.text = "おすすめ"+GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name;
					if(GuildRecommendDataList.Count > 0)
					{
						NonGuildRequestObj.SetActive (false);
					}
					else
					{
						NonGuildRequestObj.SetActive (true);
					}

					for (int i = 0; i < GuildRecommendDataList.Count; i++)
					{
						GameObject obj = Instantiate (ListBase);
						obj.transform.SetParent (Content.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
						// The guild's approve value, cast to GuildType, picks the row's mode; in
						// this class it decides which join popup the row leads to.
						obj.GetComponent<GuildRequestListBaseController>().Init (this, GuildRecommendDataList [i], null, (GuildType)GuildRecommendDataList [i].approve);
					}
					break;
				// Search mode pages GuildRecommendDataList with the same math and arrow rules as
				// Applying. The last PageNumText assignment is the one that shows.
				case GuildRequestListType.Search:
					NonGuildRequestObj.GetComponent<Text>().text = "条件に合う"+GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"はありません。";
					PageNumText.text = string.Empty;
					PageNumObj.SetActive (true);
					PopupTitleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"検索結果";
					PageNumText.text = nowPageNum.ToString () + "/";
					int page2 = 1;
					if (GuildRecommendDataList.Count % maxNum > 0 || GuildRecommendDataList.Count < maxNum)
					{
						page2 = GuildRecommendDataList.Count / maxNum + 1;
					}
					else
					{
						page2 = GuildRecommendDataList.Count / maxNum;
					}

					if (nowPageNum >= page2)
					{
						nowPageNum = page2 - 1;
					}

					PageNumText.text = (nowPageNum + 1).ToString () + "/" + page2;

					if(GuildRecommendDataList.Count > maxNum)
					{
						if(nowPageNum == 0)
						{
							LeftBtn.interactable = false;
							RightBtn.interactable = true;
						}
						else if(nowPageNum+1 == page2)
						{
							RightBtn.interactable = false;
							LeftBtn.interactable = true;
						}
						else
						{
							LeftBtn.interactable = true;
							RightBtn.interactable = true;
						}
					}
					else
					{
						LeftBtn.interactable = false;
						RightBtn.interactable = false;
					}

					PageNumObj.SetActive (true);

					if(GuildRecommendDataList.Count > 0)
					{
						NonGuildRequestObj.SetActive (false);
					}
					else
					{
						NonGuildRequestObj.SetActive (true);
					}

					int d2 = 0;
					// Same page slice as Applying: up to 20 rows starting at nowPageNum*20.
					for (int i = nowPageNum * maxNum; i < GuildRecommendDataList.Count; i++)
					{
						if(d2 > 19)break;
						GameObject obj2 = Instantiate (ListBase);
						obj2.transform.SetParent (Content.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform (obj2, Vector3.one);
						obj2.GetComponent<GuildRequestListBaseController>().Init (this, GuildRecommendDataList [i], null, (GuildType)GuildRecommendDataList [i].approve);
						d2++;
					}

					break;
				default:
					break;
			}

			isMake = false;
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}

		/// <summary>
		/// Builds the generic two-button popup asking to cancel a request to data.guild_data. Yes
		/// starts CancelRequest; No and back both close it through the close animation.
		/// </summary>
		public GameObject MakeCancelRequestPopup(GuildRequestData data)
		{
			GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = "申請取消確認";
			com.detailText.text = data.guild_data.name+"への申請を取り消しますか？";
		
			// The positive path does not remove this popup's back handler itself; CancelRequest
			// calls DeleteLastEvent right at the start.
			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					StartCoroutine(CancelRequest(pop, data));
				})
				.AddTo(this);
			
			// No waits for the PopupFlag close animation, then removes the back handler pushed
			// below and destroys the popup.
			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Destroy(pop);
						});
				})
				.AddTo(this);
			
			// This handler is pushed after the screen's handler, so back closes the popup before
			// it reaches the list.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(pop);
						});
				});
				
			return pop;
		}

		/// <summary>
		/// Confirmation for the apply flow: Yes runs GuildRequestApply, which sends approve "1" to
		/// the join endpoint.
		/// </summary>
		public GameObject MakeRequestApplyPopup(GuildData data)
		{
			GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入申請確認";
			com.detailText.text = data.name + "への加入申請を行いますか？";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					StartCoroutine(GuildRequestApply(pop, data));
				})
				.AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							Destroy(pop);
						});
				})
				.AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(pop);
						});
				});

			return pop;
		}

		/// <summary>
		/// Confirmation for a direct join: Yes runs GuildRequest, which sends approve "0" to the
		/// same join endpoint.
		/// </summary>
		public GameObject MakeSubscribeRequestPopup(GuildData data)
		{
			GameObject pop = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "加入確認";
			com.detailText.text = data.name + "へ加入しますか？";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					StartCoroutine(GuildRequest(pop, data));
				})
				.AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							Destroy(pop);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				})
				.AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							Destroy(pop);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				});

			return pop;
		}

		/// <summary>
		/// Sends a direct join with approve "0". On success it closes this whole screen and
		/// refreshes the guild top screen if one exists. On error it redraws from the recommend
		/// data in the error response, or reruns the search in Search mode.
		/// </summary>
		public IEnumerator GuildRequest(GameObject pop, GuildData data)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
			Dictionary<string , string> QueryParams = new Dictionary<string , string> ();
			QueryParams.Add ("guild_id", data.id.ToString ());
			// The approve value is the only difference between this request and
			// GuildRequestApply's request.
			QueryParams.Add ("approve", "0");
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildRequestUrl, QueryParams)) 
			{
				while (!nr.IsDone) yield return 0;
				{
					// The success path starts WaitDestroy, which disables back for 0.3 seconds and
					// then destroys this controller's GameObject.
					if (nr.Error == null)
					{
						StartCoroutine (WaitDestroy ());
						if(Singleton<GuildObjects>.Instance.GuildTopObj != null)
						{
							Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController> ().Init();
						}
					}
					else
					{
						// In the error path the response itself is parsed for a "recommend" array,
						// and the list is rebuilt from it.
						GuildRecommendDataList.Clear ();
						lock (GuildRecommendDataList)
						{
							if (nr.JsonData["data"].KeyExists("recommend") && nr.JsonData["data"]["recommend"] != null && nr.JsonData["data"]["recommend"].IsArray)
							{
								for (int i = 0; i < nr.JsonData["data"]["recommend"].Count; i++)
								{
									GuildData gData = new GuildData();
									gData.Set(nr.JsonData["data"]["recommend"][i]);
									GuildRecommendDataList.Add(gData);
								}
							}
						}
						// The empty handler sits in place of the one GetSearchData pops with
						// DeleteLastEvent, so the screen's real handler survives.
						if (NowListType == GuildRequestListType.Search)
						{
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => { });
							StartCoroutine (GetSearchData (search_data, pop));
						}
						else
						{
							MakeList (NowListType);
						}
					}

					// The popup may already be gone, since GetSearchData destroys it too, hence
					// the null check.
					if (pop != null)
					{
						Destroy (pop);
					}

					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
				}
			}
		}

		/// <summary>
		/// Sends a join application with approve "1" and confirms success with a one-button popup.
		/// The popup's position relative to the list refresh depends on the mode.
		/// </summary>
		public IEnumerator GuildRequestApply(GameObject pop, GuildData data)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
			Dictionary<string , string> QueryParams = new Dictionary<string , string> ();
			QueryParams.Add ("guild_id", data.id.ToString ());
			QueryParams.Add ("approve", "1");
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildRequestUrl, QueryParams)) 
			{
				while (!nr.IsDone) yield return 0;
				{
					// Outside Search mode, the confirmation is created before the list is redrawn
					// from the response.
					if (nr.Error == null && NowListType != GuildRequestListType.Search)
					{
						Make01MidPopup("確認", data.name + "に加入申請を行いました。", null);
					}

					// In Search mode the coroutine waits for the full re-search, which also closes
					// `pop` and restores input. Only then does the confirmation appear, above the
					// refreshed results.
					if (NowListType == GuildRequestListType.Search)
					{
						Singleton<BackButtonManager>.Instance.SetEvent(this, () => { });
						yield return StartCoroutine (GetSearchData (search_data, pop));
						if (nr.Error == null) Make01MidPopup("確認", data.name + "に加入申請を行いました。", null);
					}
					else
					{
						// The non-search path reads the refreshed recommendations from this same
						// join response, not from a separate request.
						GuildRecommendDataList.Clear ();
						lock (GuildRecommendDataList)
						{
							if (nr.JsonData["data"].KeyExists("recommend") && nr.JsonData["data"]["recommend"] != null && nr.JsonData["data"]["recommend"].IsArray)
							{
								for (int i = 0; i < nr.JsonData["data"]["recommend"].Count; i++)
								{
									GuildData d = new GuildData();
									d.Set(nr.JsonData["data"]["recommend"][i]);
									GuildRecommendDataList.Add(d);
								}
							}
						}
						MakeList (NowListType);
						if (pop != null)
						{
							Destroy (pop);
						}
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
					}
				}
			}
		}

		/// <summary>
		/// Cancels one pending request by request_id and guild_id. The response carries the updated
		/// request list, which replaces GuildRequestDataList before the redraw.
		/// </summary>
		public IEnumerator CancelRequest(GameObject pop, GuildRequestData data)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
			Dictionary<string , string> QueryParams = new Dictionary<string , string> ();
			QueryParams.Add ("request_id", data.id.ToString ());
			QueryParams.Add ("guild_id", data.guild_data.id.ToString());
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildCancelRequestUrl, QueryParams)) 
			{
				while (!nr.IsDone) yield return 0;
				{
					// The list is cleared even if the response has no "request" array; in that
					// case the Applying view shows the empty message.
					GuildRequestDataList.Clear ();
					lock (GuildRequestDataList)
					{
						if (nr.JsonData["data"].KeyExists("request") && nr.JsonData["data"]["request"] != null && nr.JsonData["data"]["request"].IsArray)
						{
							for (int i = 0; i < nr.JsonData["data"]["request"].Count; i++)
							{
								GuildRequestData rData = new GuildRequestData();
								rData.Set(nr.JsonData["data"]["request"][i]);
								GuildRequestDataList.Add(rData);
							}
						}
					}
					MakeList (NowListType);
					if (pop != null) Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
				}
			}
		}

		/// <summary>
		/// Plays the scene close transition by clearing SceneFlag, keeps back input off for 0.3
		/// seconds, then destroys the optional popup and this controller's GameObject.
		/// </summary>
		public IEnumerator WaitDestroy(GameObject pop = null)
		{
			SceneAnim.SetBool ("SceneFlag", false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			yield return new WaitForSeconds (0.3f);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			if (pop != null)
			{
				Destroy(pop);
			}
			Destroy(gameObject);
		}

		/// <summary>
		/// Shows a one-button notice. OK and back both play the close animation, invoke `action`
		/// (null is allowed and skipped), and then destroy the popup.
		/// </summary>
		public void Make01MidPopup(string titleText, string detailText, System.Action action)
		{
			GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = titleText;
			com.detailText.text = detailText;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => 
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// OK removes the back handler pushed below; the back path leaves the handler
					// stack to BackButtonManager.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							if(action != null) action.Invoke();
							Destroy(pop);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				})
				.AddTo(this);
			
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => 
						{
							if(action != null) action.Invoke();
							Destroy(pop);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				});
		}

		/// <summary>
		/// Notice shown to users who cannot create a guild yet. The body text comes straight from
		/// the server config's guild_create_open_timing string.
		/// </summary>
		GameObject MakeCreateTermsPopup()
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			PopupObjects com = obj.GetComponent<PopupObjects>();
			com.titleText.text = "ユニオンの作成条件";

			// The text is shown exactly as the server sends it.
			com.detailText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_create_open_timing;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Destroy(obj);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				})
				.AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Destroy(obj);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
				});

			return obj;
		}
	}
}
