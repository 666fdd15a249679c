/*
 * Plays the opening movie half a second after start and, when it ends, destroys it and moves to
 * the next scene. When isTitleOpening is set, MakeMovieObj also gets a callback that calls Skip on
 * the player. EndMovie picks the scene by first match: previous scene Other, then title opening
 * back to Title, then tutorial user to Solo, otherwise Other.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class OpeningManager : MonoBehaviour {
	private IEnumerator Start(){
		yield return new WaitForSeconds (0.5f);
		if(Singleton<GameDataManager>.Instance.isTitleOpening == true)
			StartCoroutine(Singleton<TutorialManager>.Instance.MakeMovieObj(EndMovie, (player) => player.Skip()));
		else
			StartCoroutine(Singleton<TutorialManager>.Instance.MakeMovieObj(EndMovie));
	}

	private void EndMovie(){
		if (Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Other) {
			Singleton<TutorialManager>.Instance.DestroyOpening();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Other);
		}
		else if(Singleton<GameDataManager>.Instance.isTitleOpening == true)
			{
				Singleton<TutorialManager>.Instance.DestroyOpening();
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Title);
		}else if(Singleton<GameDataManager>.Instance.userData.isTutorial == true){
			// For tutorial users the tutorial data is saved first; the opening is destroyed and
			// Solo loaded only inside the save callback, so the scene does not change until the
			// save reports back.
			Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData (TutorialController.TutorialType.WORLD_1,() => {
				FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "5");
				Singleton<TutorialManager>.Instance.DestroyOpening();
				Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Solo);
			});
		}else{
			Singleton<TutorialManager>.Instance.DestroyOpening();
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Other);
		}
	}
}
