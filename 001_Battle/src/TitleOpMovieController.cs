/*
 * Starts the opening movie scene once the title has sat idle. An outside caller sets StartTime;
 * Update then records the time, waits more than 20 seconds in WaitPlay, switches scenes once and
 * stays in Playing. If the movie file is missing, Awake sets NotFile and every later state change
 * is ignored.
 */
using UnityEngine;
using System.IO;

public class TitleOpMovieController : MonoBehaviour {
	 public enum State
	 {
		 NotFile = -1,
		 Disable = 0,
		 StartTime,
		 WaitPlay,
		 PlayReady,
		 Playing,
		 PlayEnd
	 }
 	 private float startAt;			//!< 時間測るよう
	 private State state;				//!< ステート
	 public GameObject OpeningMoviePlayer;	//!< オープニングのムービー再生専用のオブジェクト
 	 public GameObject SceneFade;			//!< シーン変更用のフェードオブジェクト
	 /// <summary>
	 /// Seconds of idle time in WaitPlay before the movie starts.
	 /// </summary>
	 readonly private int waitOpeningTime = 20;		//!< OPムービー再生までの秒数


	void Awake () {

		state = State.Disable;
		string filePath = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/";
		if (File.Exists(filePath + OpMoviePlayer.OpMovieFileName) == false)
		{
			state = State.NotFile;
			return;
		}
	}
	
	void Update () {

		if (state == State.NotFile)
		{
			return;
		}

		if (state == State.Disable) {
			startAt = 0;
			return;
		} else if (state == State.StartTime) {
			startAt = Time.time;
			state = State.WaitPlay;
			return;
		} else if (state == State.WaitPlay) {
			float time_ = Time.time;
			if ((time_ - startAt) > waitOpeningTime)
			{
				state = State.PlayReady;
				return;
			}
			return;
		} else if (state == State.PlayReady) {
			OpMovie();
			state = State.Playing;
			return;
		}

		
	}

	//!< タイミングを外部から設定
	public void SetState(State set ) {

		if (state == State.NotFile)
		{
			return;
		}

		state = set;
		return;
	}
	private void OpMovie()
	{
		// Raises isTitleOpening and closes the banner before changing to the Opening scene.
		Singleton<GameDataManager>.Instance.isTitleOpening = true;
		NoahUnity.Noah.Instance.CloseBanner();
		Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Opening);
	}

}
