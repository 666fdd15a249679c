/*
 * Loads, plays and closes one movie on a CriManaPlayer. Load waits for a queued bind of the movie
 * archive, sets the movie file and prepares the player. Play then runs the movie to the end and
 * calls Close, which fires EndCallback and then destroys the material copy and this object. skip
 * fades out and closes early, and OnDestroy releases the bind id received from the queue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

public class MoviePlayerController : MonoBehaviour
{
    public int id;
	public CriManaPlayer moviePlayer;
    public RawImage TargetTexture;
    /// <summary>
    /// Set by the bind queue callback; zero means there is nothing to release.
    /// </summary>
    private uint bindId;
    private BindManager bindManager;
    public UnityEngine.Events.UnityAction EndCallback;
    public bool isSkip;
    public GameObject SceneFade;

    public Button SkipTapArea;
    public Animator SkipAnimator;
    public bool enableTapEffect;

    void Awake()
    {
        bindManager = Singleton<BindManager>.Instance;
    }

    /// <summary>
    /// Pauses and resumes the movie together with the application.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (moviePlayer == null)
        {
            return;
        }
        if (pauseStatus)
        {

            moviePlayer.Pause(true);
        }
        else
        {
            moviePlayer.Pause(false);
        }
    }

    /// <summary>
    /// Waits for the queued bind, then sets the file and waits until the player is Ready; on an
    /// error it closes the player instead. The callback argument is not used.
    /// </summary>
    public IEnumerator Load(UnityAction<uint> callback)
    {
        string filePath = Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/dg" + id.Complete(4) + "_cpk.cpk";

        bool isLoad = true;
        Singleton<CriBindQueue>.Instance.Enqueue(new CriBindQueue.Request(filePath, response =>
        {
            isLoad = false;
            bindId = response.bindResponse.BindId;
        }
            ));
        while (isLoad)
        {
            yield return null;
        }
        // The usm file is read through BindManager's binder, using the same padded id as the
        // archive.
        moviePlayer.SetFile(BindManager.Instance.Binder, "dg" + id.Complete(4) + "_usm.usm", CriManaPlayer.SetMode.New);
        // Each player gets its own copy of the material, which Close destroys.
        moviePlayer.movieMaterial = new Material(moviePlayer.movieMaterial);
        TargetTexture.material = moviePlayer.movieMaterial;
        moviePlayer.Prepare();

        while (this.status != CriManaPlayer.Status.Ready)
        {
            if (this.status == CriManaPlayer.Status.Error)
            {
                StartCoroutine(Close());
                yield break;
            }
            yield return null;
        }
    }

    public void InitRectTransform()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.anchoredPosition = Vector2.zero;
        // Flips the movie vertically with a -1 y scale, as MovieManager does on spawn.
        rt.localScale = new Vector3(1, -1, 1);
        rt.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// Reads as Error when no player is set, so Load closes; the other wait loops keep waiting.
    /// </summary>
    public CriManaPlayer.Status status
    {
        get
        {
            if (moviePlayer != null)
            {
                return moviePlayer.GetStatus();
            }
            return CriManaPlayer.Status.Error;
        }
    }

    public IEnumerator Play()
    {
        if (moviePlayer != null)
        {
            moviePlayer.Play();
        }

        while (this.status != CriManaPlayer.Status.PlayEnd)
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
        // The fade is parented to this player and drawn above its other children.
        GameObject fadeObj = Instantiate(SceneFade);
        fadeObj.transform.SetParent(this.transform);
        fadeObj.transform.SetAsLastSibling();
        Singleton<GameUIManager>.Instance.InitRectTransform(fadeObj, Vector3.one);
        fadeObj.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
        yield return new WaitForSeconds(0.35f);
        // If the movie ended during the fade, Play's loop already closes it, so returning here
        // avoids a second EndCallback.
        if (this.status == CriManaPlayer.Status.PlayEnd)
        {
            yield break;
        }
        StartCoroutine(Close());
    }

    public IEnumerator Close()
    {
        if (EndCallback != null)
        {
            // The callback runs before anything is destroyed, and the destruction waits one frame
            // after it.
            EndCallback();
        }
        yield return null;
        if (TargetTexture.material != null)
        {
            Destroy(TargetTexture.material);
        }
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // Only a nonzero id from a finished bind is released.
        if (bindId > 0 && bindManager != null)
        {
            bindManager.UnBind(bindId);
        }
    }
}
