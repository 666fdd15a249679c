/*
 * Shows a unit's back story text and upper-body image, and runs a caller-supplied callback on tap.
 * Set must be called before Observe, because Observe reads the stored request without a null
 * check.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BackStoryController : MonoBehaviourCustom
{
	public class Request{
		public UserUnitData userUnit;
		public UnityEngine.Events.UnityAction BackEvent;
	}
	public Text BackStoryText;
	public UIAssetLoadController Target;
	public Button BackButton;
	public BackStoryController.Request request;

	public void Set(BackStoryController.Request request){
		this.request = request;
	}

	public void Observe(){
		// The story is looked up by the unit id as a string key, and then by its "1" entry.
		BackStoryText.text = CacheManager.UnitStoryMasterData[request.userUnit.unit_id.ToString()]["1"].story;

		string Unit_id = string.Format("{0:D4}",request.userUnit.unit_id);
		Target.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		UnitAssetPath unitAsset = new UnitAssetPath((int)request.userUnit.unit_id,0);
		Target.LoadWithAlpha (GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));
	}

	/// <summary>
	/// Does nothing when no request has been set or it has no BackEvent, so an early tap is
	/// ignored.
	/// </summary>
	public void Tap(){
		if (request == null)
			return;
		if (request.BackEvent == null)
			return;
		request.BackEvent();
	}
}
