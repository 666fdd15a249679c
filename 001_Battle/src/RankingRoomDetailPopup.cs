/*
 * Fills a popup with one ranked room's name, rank, clear time and up to four member slots, and
 * closes it with an animation. Init copies the given room data into the labels, then walks each
 * member slot's child objects by name to set the user name, load icons and wire a detail button
 * that opens that user's profile. The close button and Close both go through CloseCoroutine, which
 * blocks the back button until the exit animation has finished and the popup object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class RankingRoomDetailPopup : MonoBehaviour
{
    [SerializeField] private Text Title;
    [SerializeField] private Text RankValue;
    [SerializeField] private Text ClearTime;
    [SerializeField] private Button CloseButton;

    [SerializeField] private GameObject[] Member = new GameObject[4];

    [SerializeField] private Animator anim;

    private MultiRankingUserView.Data data;

    public void Init(MultiRankingUserView.Data _data)
    {
        data = _data;

        Title.text = data.name;
        RankValue.text = data.rank.ToString();
        // "mm:ss.ff" prints minutes, seconds and hundredths, so a clear time of 83.456 seconds
        // shows as 01:23.45.
        ClearTime.text = data.clearTime.ToString("mm:ss.ff");

        for (int i = 0; i < Member.Length; i++)
        {
            if (Member[i] == null) { continue; }
            // Slots past the end of roomUsers, or holding no user, are hidden: with two users,
            // slots 2 and 3 are switched off.
            if (i >= data.roomUsers.Count || data.roomUsers[i] == null)
            {
                Member[i].SetActive(false);
                continue;
            }
            // Children are matched by object name, so the prefab names UserNameText, UserIcon,
            // UnitIcon, JobIcon and DetailBtn decide what each child receives; the search also
            // returns the slot object itself.
            Transform[] userInfos = Member[i].transform.GetComponentsInChildren<Transform>();
            for (int j = 0; userInfos.Length > j; j++)
            {
                if (userInfos[j].name == "UserNameText") { userInfos[j].GetComponent<Text>().text = data.roomUsers[i].userName; }
                if (userInfos[j].name.Contains("Icon"))
                {
                    // Every child whose name contains Icon is hidden for a None user, and continue
                    // moves on to the next child.
                    if (data.roomUsers[i].userType == RankingDatabase.UserType.None)
                    {
                        userInfos[j].gameObject.SetActive(false);
                        continue;
                    }
                    RawImage image = userInfos[j].gameObject.GetComponent<RawImage>();
                    // A RawImage is added when the child has none, so the loaders below get a
                    // target.
                    if (image == null) image = userInfos[j].gameObject.AddComponent<RawImage>();
                    if (userInfos[j].name == "UnitIcon") { GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(image, (int)AssetIconLoader.ASSET_TYPE.UNIT_ICON, data.roomUsers[i].unitId, false); }
                    if (userInfos[j].name == "UserIcon") { GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(image, (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON, data.roomUsers[i].userIconId, false); }
                    // The job icon comes from the unit master entry, looked up with the unit id as
                    // a string key.
                    if (userInfos[j].name == "JobIcon") { GMSingleton<GameManager>.Instance.IconLoader.DownLoadJobIcon(image, CacheManager.UnitMasterData[data.roomUsers[i].unitId.ToString()].job_id); }
                }
                if (userInfos[j].name == "DetailBtn")
                {
                    // None and Npc users get no detail button, so only other users can open a
                    // profile.
                    if (data.roomUsers[i].userType == RankingDatabase.UserType.None || data.roomUsers[i].userType == RankingDatabase.UserType.Npc)
                    {
                        userInfos[j].gameObject.SetActive(false);
                    }
                    else
                    {
                        // Copied into a local so the click handler keeps this user's id; capturing
                        // i would read the loop variable after the loop has ended.
                        int userid = data.roomUsers[i].userId;
                        LimitingDistanceClick dCdeleteButton = userInfos[j].GetComponent<LimitingDistanceClick>();
                        if (dCdeleteButton.OnClick == null) { dCdeleteButton.OnClick = new LimitingDistanceClick.LimitClick(); }
                        // AddTo(this) ends the subscription when the popup is destroyed.
                        dCdeleteButton.OnClick.AsObservable()
                            // MultiTouch or BackButton
                            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                            .Subscribe(_ =>
                            {
                                Singleton<GameChatManager>.Instance.ctrlUserDetail.GetMyUserDetail(
                                    userid, PROFIEL_TYPE.NORMAL, string.Empty);
                            })
                            .AddTo(this);
                    }
                }
            }
        }
        CloseButton
            .OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .First()
            .Subscribe(_ =>
            {
                this.Close();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }).AddTo(this);
    }

    public void Close()
    {
        CloseCoroutine();
    }

    private void CloseCoroutine()
    {
        // The back button stays disabled until the exit animation ends and is enabled again just
        // before the popup object is destroyed.
        Singleton<BackButtonManager>.Instance.SetEneble (false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble (true);
            Destroy(this.gameObject);
        });
    }
}
