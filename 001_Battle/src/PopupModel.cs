/*
 * Carries a popup's title, detail text, two button labels and two click actions. Full sets all six
 * fields, and each other factory calls it with fixed button labels while passing the caller's
 * actions through unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class PopupModel {
	public string title;
	public string detail;
	public string positiveLabel;
	public string negativeLabel;
	public UnityEngine.Events.UnityAction positiveAction;
	public UnityEngine.Events.UnityAction negativeAction;

	public static PopupModel Full(
		string title, 
		string detail, 
		string positiveLabel,
		string negativeLabel, 
		UnityAction positiveAction, 
		UnityAction negativeAction
	) {
		PopupModel popUpModel = new PopupModel();
		popUpModel.title = title;
		popUpModel.detail = detail;
		popUpModel.positiveLabel = positiveLabel;
		popUpModel.negativeLabel = negativeLabel;
		popUpModel.positiveAction = positiveAction;
		popUpModel.negativeAction = negativeAction;
		return popUpModel;
	}

	public static PopupModel OkCancel(string title, string detail, UnityAction positiveAction, UnityAction negativeAction){
		return PopupModel.Full(title, detail, "OK", "キャンセル", positiveAction, negativeAction);
	}

	/// <summary>
	/// Change passes string.Empty as the negative label, so a bound negative text shows nothing
	/// while negativeAction is still wired to its button.
	/// </summary>
	public static PopupModel Change(string title, string detail, UnityAction positiveAction, UnityAction negativeAction){
		return PopupModel.Full(title, detail, "変更する", string.Empty, positiveAction, negativeAction);
	}

	public static PopupModel Replace(string title, string detail, UnityAction positiveAction, UnityAction negativeAction)
    {
        return PopupModel.Full(title, detail, "入れ替え", "キャンセル", positiveAction, negativeAction);
    }
}
