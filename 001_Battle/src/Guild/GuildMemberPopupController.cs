/*
 * Runs the guild member list popup. Init builds the rows with MakeList, and only when the viewing
 * user's own member role is 1 are the appointment and expulsion buttons wired; each opens a member
 * action popup from MemberActionPopupPre with this controller and the chosen GuildMemberListType.
 * MakeList clears Content and adds one GuildMemberListBaseController row per member with type
 * None, so rows here carry no action buttons. A back press plays the close animation through
 * WaitBack and then destroys the popup, while MakeEndPopup shows a one-button result popup on the
 * canvas that closes by its button or by back.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    public class GuildMemberPopupController : MonoBehaviourCustom
    {
        /// <summary>
        /// This prefab must carry a GuildMemberListBaseController; one instance per guild member is
        /// placed under Content.
        /// </summary>
        public GameObject ListBase;
        public Scrollbar scroll_bar;
        public GameObject Content;
        public Text GuildNumberOfPeopleText;
        public Button AppointmentBtn;
        public Button ExpulsionBtn;
        public GameObject MemberActionPopupPre;
        public Animator SceneAnim;
        public GameObject Collider;



        // Use this for initialization
        public void Init()
        {
            MakeList();

            // The viewing user's own member data decides access: role 1 gets both handlers, and
            // any other role leaves both buttons non-interactable with no subscription.
            if (Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 1)
            {
                //除名ボタン
                ExpulsionBtn.OnClickAsObservable()
                    .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        MakeMemberActionPopup(GuildMemberListType.Expulsion);
                    })
                    .AddTo(this);
                //任命ボタン
                AppointmentBtn.OnClickAsObservable()
                    .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .Subscribe(_ =>
                    {
                        MakeMemberActionPopup(GuildMemberListType.Appointment);
                    })
                    .AddTo(this);
            }
            else
            {
                //任命ボタン
                AppointmentBtn.interactable = false;
                //除名ボタン
                ExpulsionBtn.interactable = false;
            }

            //戻る動作
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The close runs as a coroutine so the popup stays alive until the wait in
                // WaitBack has passed.
                StartCoroutine(WaitBack());
            }, null);
        }

        private IEnumerator WaitBack()
        {
            // A Collider instance is added to the canvas as its last child for the duration of the
            // close, and is destroyed together with the popup.
            GameObject col = Instantiate(Collider);
            col.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(col, Vector3.one);

            SceneAnim.SetBool("SceneFlag", false);
            // Setting SceneFlag false starts the close animation. Back handling is disabled for
            // the 0.3 second wait and enabled again before the popup and collider are destroyed.
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            yield return new WaitForSeconds(0.3f);

            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(this.gameObject);
            Destroy(col);
        }


        //リストの作成
        public void MakeList()
        {
            //所属人数の設定
            GuildNumberOfPeopleText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.user_num + "/" + Singleton<GameDataManager>.Instance.userGuildData.Data.user_max;

            //子オブジェクトを削除
            Transform[] childObject = this.Content.GetComponentsInChildren<Transform>();

            // The member count text has the form user_num/user_max, e.g. 12/30.
            // GetComponentsInChildren also returns Content's own Transform, so the object named
            // "Content" is skipped and only the old rows are destroyed. Destroy takes effect at
            // the end of the frame, so old and new rows briefly coexist.
            foreach (Transform child in childObject)
            {
                if (child.name == "Content")
                {
                    continue;
                }
                Destroy(child.gameObject);
            }

            //所属メンバーの役職をみてボタンを非アクティブにする
            if (Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role != 1)
            {
                //任命ボタン
                AppointmentBtn.interactable = false;
                //除名ボタン
                ExpulsionBtn.interactable = false;
            }

            // The scrollbar is reset to value 1 before the rows are rebuilt.
            scroll_bar.value = 1;
            // ギルドメンバー達を生成
            for (int i = 0; i < Singleton<GameDataManager>.Instance.userGuildData.Data.member.Count; i++)
            {
                // Rows follow the order of userGuildData.Data.member, and each is built with type
                // None, hiding its action buttons.
                GameObject obj = UnityEngine.Object.Instantiate(ListBase);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildMemberListBaseController>().Init(this, Singleton<GameDataManager>.Instance.userGuildData.Data.member[i], GuildMemberListType.None);
            }
        }

        public void MakeEndPopup(string titleText, string detailText)
        {
            // The prefab is loaded from Resources by name and must carry PopupObjects for the
            // title, detail, button and close animation used below.
            GameObject pop = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            var com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;
            com.positiveBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    //戻る動作
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // The confirm path disables back handling and removes the last registered back
                    // event, which is the one this method registers below. It then destroys the
                    // popup once the PopupFlag close wait ends and re-enables back handling.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    //終了
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                })
                .AddTo(this);

            //戻る動作
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back path closes the popup the same way as the confirm button but does not
                // delete a back event itself.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                //終了
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }, null);
        }

        //メンバー操作ポップアップの作成
        private void MakeMemberActionPopup(GuildMemberListType type)
        {
            // メンバー操作ポップアップのプレハブを読み込む
            GameObject popup = Instantiate(MemberActionPopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

            // The action popup is parented to the canvas and given this controller together with
            // the requested list type.
            popup.GetComponent<GuildMemberActionPopupController>().Init(this, type);
        }
    }
}
