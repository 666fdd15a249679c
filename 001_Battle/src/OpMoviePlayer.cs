/*
 * Plays the opening movie from a bound CPK archive into a RawImage. Load binds the archive through
 * the bind queue, waits for the bind ID, points the player at the USM inside it with its own
 * material, and waits until the player is ready or has failed. Play then runs to the end and
 * closes. Skip fades out and closes unless playback has already ended, and OnDestroy releases the
 * binding.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OpMoviePlayer : MonoBehaviour
{
	public static string OpMovieFileName = "op0001_cpk.cpk";

	public CriManaPlayer moviePlayer;

	public RawImage TargetTexture;

	private uint bindId;

	private BindManager bindManager;

	public UnityAction EndCallback;

	public bool isSkip;

	public GameObject SceneFade;

	public Button SkipTapArea;

	public Animator SkipAnimator;

	public bool enableTapEffect;

	private void Awake()
	{
		bindManager = Singleton<BindManager>.Instance;
	}

	/// <summary>
	/// Pauses and resumes playback along with the app, and does nothing without a player.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!(moviePlayer == null))
		{
			if (pauseStatus)
			{
				moviePlayer.Pause(true);
			}
			else
			{
				moviePlayer.Pause(false);
			}
		}
	}

	public IEnumerator Load(UnityAction<uint> callback = null)
	{
		string filePath = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/" + OpMovieFileName;
		bool isLoad = true;
		Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(filePath, delegate(CriBindQueue.Response response)
		{
			isLoad = false;
			bindId = response.bindResponse.BindId;
		}));
		while (isLoad)
		{
			yield return null;
		}
		moviePlayer.SetFile(Singleton<BindManager>.Instance.Binder, "op0001_usm.usm", CriManaPlayer.SetMode.New);
		// Copies the material so the RawImage has its own instance, which Close can destroy
		// without touching the shared one.
		moviePlayer.movieMaterial = new Material(moviePlayer.movieMaterial);
		TargetTexture.material = moviePlayer.movieMaterial;
		moviePlayer.Prepare();
		while (status != CriManaPlayer.Status.Ready && status != CriManaPlayer.Status.Error)
		{
			yield return null;
		}
	}

	public void InitRectTransform()
	{
		RectTransform rect = GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.zero;
		// Flips the image vertically, centres it and zeroes its size delta.
		rect.localScale = new Vector3(1f, -1f, 1f);
		rect.sizeDelta = Vector2.zero;
	}

	public CriManaPlayer.Status status
	{
		get
		{
			// A missing player reads as Error, so the wait loops on status end on a null player.
			return (!(moviePlayer != null)) ? CriManaPlayer.Status.Error : moviePlayer.GetStatus();
		}
	}

	public IEnumerator Play()
	{
		if (moviePlayer != null)
		{
			moviePlayer.Play();
		}
		// Ends on PlayEnd or Error; the Playing test adds nothing.
		while (status == CriManaPlayer.Status.Playing || (status != CriManaPlayer.Status.PlayEnd && status != CriManaPlayer.Status.Error))
		{
			yield return null;
		}
		StartCoroutine(Close());
	}

	public void Skip()
	{
		StartCoroutine(skip());
	}

	public IEnumerator skip()
	{
		GameObject obj = Object.Instantiate(SceneFade);
		obj.transform.SetParent(transform);
		obj.transform.SetAsLastSibling();
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		obj.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
		// Gives the fade 0.35 seconds to play before closing.
		yield return new WaitForSeconds(0.35f);
		if (status != CriManaPlayer.Status.PlayEnd)
		{
			StartCoroutine(Close());
		}
	}

	public IEnumerator Close()
	{
		if (EndCallback != null)
		{
			EndCallback();
		}
		// The end callback runs first, and the material and object are destroyed one frame later.
		yield return null;
		if (TargetTexture.material != null)
		{
			Object.Destroy(TargetTexture.material);
		}
		Object.Destroy(gameObject);
	}

	private void OnDestroy()
	{
		// Skips the release while the ID is still zero, as it is before Load finishes binding.
		if (bindId > 0 && bindManager != null)
		{
			bindManager.UnBind(bindId);
		}
	}
}
