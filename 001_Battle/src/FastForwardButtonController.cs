/*
 * Makes a button that fast-forwards the adventure scene while it is held. Pressing plays a tap
 * sound, sets the fast-forward flag and Time.timeScale, and destroys and unloads every voice
 * emitter now playing. Releasing the button, or pausing the app, clears the flag and sets
 * timeScale back to 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class FastForwardButtonController : MonoBehaviour , IPointerDownHandler,IPointerUpHandler
{
	public FastForwardButtonController ()
	{

	}
	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown (PointerEventData eventData)
	{
		Singleton<CriSoundManager>.Instance.PlaySystemSE ("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
		// The tap cursor is removed and isTap is cleared, so a pending tap does not also advance
		// the scene.
		Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();
		Singleton<AdventureController>.Instance.ctrlData.isFastForward = true;
		Singleton<AdventureController>.Instance.ctrlData.isTap = false;
		// Time.timeScale is global, so every time-scaled update in the game speeds up, not only
		// the scenario.
		Time.timeScale = Singleton<AdventureController>.Instance.ctrlData.SinarioFastForwardSpeed;
		// The emitter and its voice data are released together, and the field is set to null so
		// later checks do not reach the destroyed object.
		if(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null)
		{
			Destroy(Singleton< AdventureController >.Instance.ctrlData.CurrentCriAtom.gameObject);
			Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom= null ;
			Singleton<AdventureController>.Instance.UnLoadUnitVoice ();
		}
		if( Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy != null )
		{
			Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.gameObject);
			Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy= null;
			Singleton<AdventureController> .Instance.UnLoadEnemyVoice ();
		}

        if ( Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom != null )
        {
            // Each key must exist in MultipleVoiceData too, since its voice id, type and cue name
            // are read under the same key.
            foreach (var emitter in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
            {
		        Destroy(Singleton< AdventureController >.Instance.ctrlData.MultipleCurrentCriAtom[ emitter.Key ].gameObject);
                Singleton< AdventureController >.Instance.OneUnLoadUnitVoice(
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[emitter.Key].voice_id,
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[emitter.Key].voice_type,
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[emitter.Key].cue_name);
            }
			// The dictionaries are cleared after the loop, because changing a dictionary while
			// iterating over it throws.
			Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.Clear();
			Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom.Clear();
        }

		// Called whether or not any emitters were found above.
		Singleton<AdventureController>.Instance.ctrlSound.StopDestroyMultipleVoice();

	}
	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp (PointerEventData eventData)
	{
		Singleton<AdventureController>.Instance.ctrlData.isFastForward = false;
		Time.timeScale = 1.0f;
	}
	/// <summary>
	/// Raises the application pause event.
	/// ポーズ時は開放する
	/// </summary>
	/// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
	void OnApplicationPause(bool pauseStatus)
	{
		// Only entering a pause resets the speed; resuming leaves normal speed until the button is
		// pressed again.
		if(pauseStatus)
		{
			Singleton<AdventureController>.Instance.ctrlData.isFastForward = false;
			Time.timeScale = 1.0f;
		}
	}
}
