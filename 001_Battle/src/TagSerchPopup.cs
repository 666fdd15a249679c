/*
 * Builds a tag filter popup with one checkable GroupTagController for each key of
 * GroupTagData.data, plus buttons to check all, uncheck all, search or close. All tags start
 * checked. The search button collects the ids of the checked tags as integers and passes them to
 * the group manager's GetTagSerchGroup, forwarding its result to the callback given to Init.
 * Search, close and the back button all leave the same way: DeletePopupAfterAnim plays the closing
 * animation, and the popup object is destroyed in its completion callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UniRx;

public class TagSerchPopup : MonoBehaviourCustom
{
	#region WidgetUI
	[SerializeField] private Button allSelectButton; // 全選択ボタン
	[SerializeField] private Button allCancelButton; // 全解除ボタン
	[SerializeField] private Button serchButton; // 検索ボタン
	[SerializeField] private Button closeButton; // 閉じるボタン
	[SerializeField] private Animator anim; // アニメーター
	[SerializeField] private GameObject tagParent; // タグ親要素
	[SerializeField] private GameObject tagPre; // タグ要素
	#endregion

	/// <summary>
	/// Keyed by tag id, so the search can turn checked tags back into ids by reading the keys.
	/// </summary>
	private Dictionary<string, GroupTagController> tagList = new Dictionary<string, GroupTagController>(); // 生成したタグリスト

	/// <summary>
	/// ポップアップ初期化
	/// </summary>
	public void Init(Action<System.Object[]> makeListAction)
	{
		// ボタンのイベント作成
		CtrlButton(makeListAction);

		// タグ作成
		MakeTagList();
	}

	/// <summary>
	/// タグリスト作成
	/// </summary>
	private void MakeTagList()
	{
		// The ids come from dictionary keys, so they are distinct and tagList.Add in MakeTag never
		// meets a duplicate.
		foreach (var id in GroupTagData.data.Keys)
		{
			MakeTag(id);
		}

		// チェックを初期化
		foreach (GroupTagController ctrlTag in tagList.Values)
		{
			// Every tag starts checked, so searching without touching anything sends every id.
			ctrlTag.SetFlg(true);
			ctrlTag.SetSoundFlg(true);
		}
	}

	/// <summary>
	/// グルータグ作成
	/// </summary>
	private void MakeTag(string id)
	{
		// 生成
		GameObject obj = Instantiate(tagPre);
		obj.transform.SetParent(tagParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		// 初期化
		GroupTagController ctrlTag = obj.GetComponent<GroupTagController>();
		// The second argument is passed as null here.
		ctrlTag.Init(id, null);
		tagList.Add(id, ctrlTag);
	}

	/// <summary>
	/// ボタンのイベント作成
	/// </summary>
	private void CtrlButton(Action<System.Object[]> makeListAction)
	{
		// 全選択
		allSelectButton
			.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// チェックを初期化
				foreach (GroupTagController ctrlTag in tagList.Values)
				{
					// This is the same reset MakeTagList does, putting every tag back to checked.
					ctrlTag.SetFlg(true);
					ctrlTag.SetSoundFlg(true);
				}
			})
			.AddTo(this);

		// 全解除
		allCancelButton
			.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// チェックを初期化
				foreach (GroupTagController ctrlTag in tagList.Values)
				{
					ctrlTag.SetFlg(false);
					ctrlTag.SetSoundFlg(true);
				}
			})
			.AddTo(this);

		// 検索
		serchButton
			.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// 検索処理
				List<int> list = new List<int>();
				// If no tag is checked, the list stays empty and an empty list is still passed to
				// GetTagSerchGroup.
				foreach (string id in tagList.Keys)
				{
					if (tagList[id].GetFlg())
						list.Add(id.ToInt32());
				}
				// The result arrives through this callback and is passed unchanged to the
				// makeListAction given to Init.
				Singleton<GameChatManager>.Instance.ctrlGroup.GetTagSerchGroup(list, args => { makeListAction(args); });

				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
				{
					Destroy(gameObject);
				});
			})
			.AddTo(this);

		// As with the other buttons, a click is handled only while IsButtonPushOk returns true,
		// and AddTo(this) ties the subscription to this component's lifetime.
		closeButton
			.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => {
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, ()=>
				{
					Destroy(gameObject);
				});
			})
			.AddTo(this);

		// 渡されてきたバックボタンを条件に戻る
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			// The back button closes the popup the same way as the close button.
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
			{
				Destroy(gameObject);
			});
		});
	}
}
