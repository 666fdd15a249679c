/*
 * Adds a room name to the solo user ranking view; Observe fills it after the base view, but only
 * when the data is this Data type and not an empty record.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 協力プレイユーザーランキングに表示するビュー
/// </summary>
public class MultiUserRecordView : SoloRankingUserView
{
	public class Data : SoloRankingUserView.Data
	{
		public string roomName;
	}

	#region field
	public Text roomNameText;
	#endregion

	public override void Observe()
	{
		base.Observe();

		var model = data as Data;
		if (model == null)
		{
			return;
		}

		if (model.isEmptyRecord)
		{
			return;
		}

		roomNameText.text = model.roomName;

	}
}
