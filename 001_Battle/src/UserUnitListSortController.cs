/*
 * A filter popup built from element and job toggles. Awake loads job icons for jobs whose master
 * entry is active, then resets every toggle. OnEnable snapshots the current toggle states and
 * registers a back-button handler. The close button and back button report through the request's
 * cancel callback, which first restores the snapshot. The sort button reports through the focus
 * callback. Both paths run close, which plays the exit animation before handing the callback the
 * current selection. Set must be called before any button is used, because every path reads
 * request.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

using UniRx;

public class UserUnitListSortController : MonoBehaviour {

    [Tooltip("1,無 2,炎 3,水 4,地 5,光 6,闇")]
    public List<Toggle> Elements;

    [Tooltip("1,フェンサー 2,ローグ 3,ウォーリア 4,バーサーカー 5,ランサー 6,シールダー 7,アーチャー 8,レンジャー 9,マジシャン 10,ヒーラー")]
    public List<Toggle> Jobs;

    [Tooltip("1,フェンサー 2,ローグ 3,ウォーリア 4,バーサーカー 5,ランサー 6,シールダー 7,アーチャー 8,レンジャー 9,マジシャン 10,ヒーラー")]
    public List<GameObject> EmptyObjects;

    public Button SortButton;

    public Button CloseButton;

    public OnEventWaitAnimator CloseAnim;

    /// <summary>
    /// Toggle states captured in OnEnable, in list order, so a cancel can put them back.
    /// </summary>
    private List<bool> cacheElemenets;
    private List<bool> cacheJobs;

    public class Request
    {
        public UnityEngine.Events.UnityAction<Response> focusCallback;
        public UnityEngine.Events.UnityAction<Response> cancelCallback;
    }

    public class Response
    {
        public List<bool> elements;
        public List<bool> jobs;
    }

    protected Request request;

    void Awake() {
        cacheElemenets = new List<bool>();
        cacheJobs = new List<bool>();

        // Job keys are one-based strings, so toggle i matches master entry i + 1; for example i =
        // 0 looks up "1" and loads jo0001_mini_tex.
        for(int i=0; i<Jobs.Count; i++){
            int index = i + 1;
            if(!CacheManager.JobMasterData.ContainsKey(index.ToString())){
                continue;
            }

            EmptyObjects[i].SetActive(CacheManager.JobMasterData[index.ToString()].active == 0);
            if(CacheManager.JobMasterData[index.ToString()].active == 0){
                continue;
            }

            var loader = Jobs[i].GetComponent<UIAssetLoadController>();
            loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
            var path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", index);
            loader.Load(path, false, true);
        }

        // Leaves elements all off and jobs all on as the starting filter.
        init();
    }

    void Start(){
        CloseButton.OnClickAsObservable()
            .Where(_=>Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(x => {
                // DeleteLastEvent drops the back-button event that OnEnable registered, so the
                // stack stays in step on this path.
                close(request.cancelCallback);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            });
        
        SortButton.OnClickAsObservable()
            .Where(_=>Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(x=>{
                close(request.focusCallback);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            });
    }

    void OnEnable(){
        // Each opening refreshes the snapshot, so cancel returns to the state shown when the popup
        // appeared, not to the init defaults.
        cacheElemenets = Elements.ConvertAll(x =>
            x.isOn
        );
        cacheJobs = Jobs.ConvertAll(x =>
            x.isOn
        );

        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            close(request.cancelCallback);
        }, null);
    }

    private void init(){
        Elements.ForEach(x => {
            x.isOn = false;
        });
        Jobs.ForEach(x => {
            x.isOn = true;
        });
        EmptyObjects.ForEach(x => {
            x.SetActive(false);
        });
    }

    public void Set(Request request){
        this.request = request;

        // Adds a restore step to the caller's cancel callback, and this runs before the response
        // is built. It relies on the caches having the same counts as the toggle lists. Setting
        // IsWaitForOneFrame before each isOn change lets the sound player hold off on the
        // programmatic change.
        this.request.cancelCallback += (x) => {
            for(int i=0; i<Elements.Count; i++){
                var player = Elements[i].GetComponent<CriButtonSoundPlayer>();
                if(player != null){
                    player.IsWaitForOneFrame = true;
                }
                Elements[i].isOn = cacheElemenets[i];
            }
            for(int i=0; i<Jobs.Count; i++){
                var player = Jobs[i].GetComponent<CriButtonSoundPlayer>();
                if(player != null){
                    player.IsWaitForOneFrame = true;
                }
                Jobs[i].isOn = cacheJobs[i];
            }
        };
    }

    private void close(UnityEngine.Events.UnityAction<Response> callback){

        // Input and the back button stay off until the animation has set PopupFlag to false, so
        // nothing can trigger a second close in the meantime.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            Singleton<BackButtonManager>.Instance.SetEneble(true);

            if(callback != null){
                callback(getResponse());
            }
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Element entries are true where the toggle is off, while job entries are true where it is on.
    /// </summary>
    private Response getResponse(){
        return new Response(){
            elements = Elements.ConvertAll(x => !x.isOn),
            jobs = Jobs.ConvertAll(x => x.isOn),
        };
    }
}
