/*
 * Fetches a user's guild info from the server and shows it in a guild detail popup, built as a
 * chain of observables. A coroutine sends the user id, parses the "request_guild" object into a
 * Model and emits it. The popup prefab is then instantiated under the UI canvas, and its
 * controller is set up either with no guild type or with a type chosen from approval and request
 * state. A null Model, from a failed or empty response, is passed through every step instead of an
 * error. The back button and loading window switched off at the start stay off until the
 * subscriber calls DestroyLoading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;

using Guild;

namespace GuildChat
{
	public class GuildDetailPopup
	{
		// ギルドの検索URL.
		private const string getGuildDataUrl = "api/guild/get/info";

		private GameObject guildDetailPrefab;

		public GuildDetailPopup(GameObject guildDetailPrefab)
		{
			this.guildDetailPrefab = guildDetailPrefab;
		}

		public class Model
		{
			public Guild.GuildData guild;
			public GameObject popupObj;
			/// <summary>
			/// Stays -1 when the response has no "request_flg"; setDetailRequest treats any nonzero
			/// value, -1 included, as Requesting unless the guild has approve 0.
			/// </summary>
			public long requestId = -1;

			public Model(Guild.GuildData guild, GameObject popup)
			{
				this.guild   = guild;
				this.popupObj = popup;
			}
		}

		/// <summary>
		/// Every path emits exactly one value: null for a network error, a missing "request_guild"
		/// key or a non-object entry, otherwise a Model whose popupObj is left null for
		/// createGuildDetailAsObservable to fill.
		/// </summary>
		private IEnumerator getGuildData(IObserver<Model> observer, long user_id)
		{
			// 処理が走っている間戻るボタンを無効にしておく.
			BackButtonManager.Instance.SetEneble(false);
			GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			
			Dictionary<string,string> QueryParams = new Dictionary<string, string>();
			
			// ユーザーIDを送る.
			QueryParams.Add("get_user_id", user_id.ToString());
			
			// サーバに送ってギルドの検索結果を取る.
			using(NetworkManager.NetworkResponse nr = NetworkManager.Instance.Download(
				GameDataManager.Instance.GetServerProgramPath() + getGuildDataUrl,
				QueryParams, true, true, null, true))
			{
				// Polls once per frame until the download finishes; the using block disposes the
				// response only after the value has been emitted.
				while(!nr.IsDone)
					yield return 0;
				
				Guild.GuildData guild_data = null;
				if(nr.Error == null)
				{
					if(nr.JsonData["data"].KeyExists("request_guild") == false)
					{
						observer.OnNext(null);
						yield break;
					}
					
					if(nr.JsonData["data"]["request_guild"].IsObject == false)
					{
						observer.OnNext(null);
						yield break;
					}
					
					guild_data = new Guild.GuildData();
					guild_data.Set(nr.JsonData["data"]["request_guild"]);
					
					Model model = new Model(guild_data, null);
					
					if(nr.JsonData["data"].KeyExists("request_flg"))
					{
						model.requestId = nr.JsonData["data"]["request_flg"].ToInt64();
					}

					observer.OnNext(model);
				}
				else
				{
					observer.OnNext(null);
				}
				
			}
		}

		private IObservable<Model> createGuildDetailAsObservable(Model model)
		{
			if(model == null)
			{
				return Observable.Return<Model>(null);
			}
			
			// The popup is instantiated only on subscription, and Publish().RefCount() lets
			// concurrent subscribers share that single instance instead of each creating one.
			return Observable.Create<Model>(
				(observer) =>
				{
					GameObject popup = GameObject.Instantiate(guildDetailPrefab);
					model.popupObj = popup;
					popup.transform.SetParent(GameUIManager.Instance.Canvas.transform);
					GameUIManager.Instance.InitRectTransform(popup, Vector3.one);
					
					// 処理が終わったら通知する.
					observer.OnNext(model);

					return Disposable.Empty;
				}
			).Publish().RefCount();
		}

		/// <summary>
		/// A null model from a failed fetch passes through as null.
		/// </summary>
		private IObservable<Model> setDetailNone(Model model)
		{
			if(model == null)
			{
				return Observable.Return<Model>(null);
			}
			
			return Observable.Create<Model>(
				(observer) =>
				{
					// Needs popupObj from createGuildDetailAsObservable, so this must run after it
					// in the chain.
					GuildRequestDetailPopupController ctrl = model.popupObj.GetComponent<GuildRequestDetailPopupController>();
					ctrl.Init(Guild.GuildType.None, model.guild, 0, null);

					// 処理が終わったら通知する.
					observer.OnNext(model);
					
					return Disposable.Empty;
				}
			);
		}

		private IObservable<Model> setDetailRequest(Model model)
		{
			if(model == null)
			{
				return Observable.Return<Model>(null);
			}
			
			return Observable.Create<Model>(
				(observer) =>
				{
					// Example: approve 0 gives Free whatever requestId is; approve nonzero with
					// requestId 0 stays Request; any other requestId gives Requesting; if the
					// guild is the player's own, None overrides all three.
					GuildType type = GuildType.Request;
					if(model.guild.approve == 0)
					{
						type = GuildType.Free;
					}
					else if(model.requestId != 0)
					{
						type = GuildType.Requesting;
					}

					if(ChatDataBase.Instance.MyGuild != null &&
						ChatDataBase.Instance.MyGuild.id == model.guild.id)
					{
						type = GuildType.None;
					}

					GuildRequestDetailPopupController ctrl = model.popupObj.GetComponent<GuildRequestDetailPopupController>();
					ctrl.Init(type, model.guild, model.requestId, null);

					// Both buttons are usable only when the player has no guild and
					// userData.isReleaseGuild is true.
					ctrl.RequestBtn.interactable = ((ChatDataBase.Instance.MyGuild == null) && 
					  GameDataManager.Instance.userData.isReleaseGuild);
					ctrl.SubscribeBtn.interactable = ((ChatDataBase.Instance.MyGuild == null) && 
				       GameDataManager.Instance.userData.isReleaseGuild);

					// 処理が終わったら通知する.
					observer.OnNext(model);
					
					return Disposable.Empty;
				}
			).Publish().RefCount();
		}

		/// <summary>
		/// Same chain as CreateInviteRequestPopupAsObservable, but the controller gets
		/// GuildType.None and request id 0, and the button states are left untouched.
		/// </summary>
		public IObservable<Model> CreateInviteNonePopupAsObservable(long user_id)
		{
			return Observable.FromCoroutine<Model>(
				(observer) =>
				{
					return getGuildData(observer, user_id);
				}
				)
				.SelectMany((model) =>
				{ 
					return createGuildDetailAsObservable(model);
				})
				.SelectMany((model) =>
				{ 
					return setDetailNone(model);
				});
		}

		public IObservable<Model> CreateInviteRequestPopupAsObservable(long user_id)
		{
			return Observable.FromCoroutine<Model>(
				(observer) =>
				{
					return getGuildData(observer, user_id);
				}
				)
				.SelectMany((model) =>
				{ 
					return createGuildDetailAsObservable(model);
				})
				.SelectMany((model) =>
				{ 
					return setDetailRequest(model);
				});
		}

		/// <summary>
		/// Undoes what getGuildData switched off at its start; nothing in either chain calls it, so
		/// the caller must.
		/// </summary>
		public static void DestroyLoading()
		{
			BackButtonManager.Instance.SetEneble(true);
			GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
		}
	}
}
