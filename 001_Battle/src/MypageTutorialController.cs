/*
 * Runs the my-page tutorial steps. Init creates the tutorial manager and starts
 * TutorialController. NextTutorialGacha places a copy of the footer's gacha button above a
 * collider for the player to press. NextTutorialEnd saves the END step. The public action callback
 * must be set before that save completes, because it is called from its callback.
 */
using UnityEngine;
using UniRx;

public class MypageTutorialController : MonoBehaviourCustom {
	public UnityEngine.Events.UnityAction action;

	public void Init() {
		Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.TutorialManagerPre);
		Singleton<TutorialController>.Instance.Init();
	}

	public void NextTutorialGacha() {
		GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.TutorialCollider) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		// The copy is placed under the collider at the real button's world position, so it lines
		// up with the original.
		GameObject copyButton = Instantiate(SingletonMonoBehaviour<FooderController>.Instance.gachaButton.gameObject) as GameObject;
		copyButton.transform.SetParent(obj.transform);
		RectTransform rect = copyButton.GetComponent<RectTransform>();
		rect.position = SingletonMonoBehaviour<FooderController>.Instance.gachaButton.GetComponent<RectTransform>().position;
		rect.localScale = Vector3.one;

		var transformList = copyButton.GetComponentsInChildren<Transform>();
		// Every Image under the copy is set to opaque white.
		foreach(var t in transformList) {
			var img = t.GetComponent<UnityEngine.UI.Image>();
			if(img != null) {
				img.color = new Color(1,1,1,1);
			}
		}

		GameObject cursol = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.TutorialCursol) as GameObject;
		cursol.transform.SetParent(copyButton.transform);
		RectTransform cursolRect = cursol.GetComponent<RectTransform>();
		cursolRect.localScale = Vector3.one;
		// The cursor sits 72 units above the copy's center, and its animator gets
		// TutorialArrowFlag set to 2.
		cursolRect.localPosition = new Vector3(0, 72, 0);

		cursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", 2);

		var button = copyButton.GetComponent<UnityEngine.UI.Button>();
		button.interactable = true;
		// First().Repeat() subscribes again after each click, so every tap saves the GACHA step
		// and requests the scene change.
		button.OnClickAsObservable().First().Repeat().Subscribe(_ => {
			Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.GACHA, () => {
				SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.Gacha, () => {
					Destroy(obj);
					obj = null;
				});
			});
		});
	}

	public void NextTutorialEnd() {
		Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.END, () => {
			FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "18");
			action();
			// Menu buttons and the back button are enabled again only after the save callback has
			// run action.
			SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
			SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = true;
		});
	}
}
