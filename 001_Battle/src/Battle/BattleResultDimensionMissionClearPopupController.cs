/*
 * Shows the popup where the player picks a mission-clear treasure. It fills a list of treasure
 * rows from the battle result data. When a row reports a pick, it asks the server for that
 * treasure, reads the returned items and plays a treasure-open object. After that it opens an item
 * popup, which finally destroys this popup. Init must run first, because GetItem does nothing
 * until MakeList has set IsInit, and IsGet lets only the first pick through. The action given to
 * Init is not called here; it is kept and handed on to the item popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Battle
{
    public class BattleResultDimensionMissionClearPopupController : MonoBehaviourCustom
    {
        /// <summary>
        /// Relative endpoint that GetItem appends to the server program path.
        /// </summary>
        private const string getUrl = "api/guild/dimension/treasure/get";
        public GameObject Content;
        public GameObject ListObject;
        public Scrollbar scroll_bar;
        public GameObject SelectInfoObj;
        public PopupObjects popupObjects;
        private UnityAction EndAction;
        /// <summary>
        /// Set at the end of MakeList; until then GetItem returns at once, so a pick made before
        /// the rows exist is ignored.
        /// </summary>
        private bool IsInit = false;
        /// <summary>
        /// Set by the first pick that gets past the IsInit check and never cleared, so later picks
        /// on this popup are ignored.
        /// </summary>
        private bool IsGet = false;
        public GameObject ScrollView;
        /// <summary>
        /// Replaces ScrollView when there are seven or more treasures; rows then go under
        /// Content_Over7 and Scroll_Bar is reset.
        /// </summary>
        public GameObject ScrollView_Over7;
        public GameObject Content_Over7;
        public Scrollbar Scroll_Bar;

        public void Init(UnityAction action)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            popupObjects.titleText.text = "ミッションクリア報酬選択";
            EndAction = action;
            // The selection hint shows only for two or more treasures, e.g. a count of 1 hides it
            // and a count of 2 shows it.
            if (Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures.Count > 1)
            {
                SelectInfoObj.SetActive(true);
            }
            else
            {
                SelectInfoObj.SetActive(false);
            }
            MakeList(action);
        }

        public void MakeList(UnityAction action)
        {
            // GetComponentsInChildren also returns Content's own transform, and the name check
            // skips any transform named Content, so the container survives while its old rows are
            // destroyed; rows under Content_Over7 are not cleared here.
            var children = Content.GetComponentsInChildren<Transform>();
            foreach (var child in children)
            {
                if (child.name == "Content") continue;
                Destroy(child.gameObject);
            }

            // The count picks the layout: 6 treasures go into Content in the normal view, and 7 or
            // more switch to the Over7 view.
            if (Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures.Count < 7)
            {
                for (int i = 0; i < Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures.Count; i++)
                {
                    var obj = Instantiate(ListObject);
                    obj.transform.SetParent(Content.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    // Each row gets its treasure entry and the shared treasure_value, plus a
                    // callback that starts GetItem with the id and group the row passes back.
                    obj.GetComponent<BattleResultDimensionMissionClearListObjectController>().Init(Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures[i], Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasure_value, (id, group) => StartCoroutine(GetItem(id, group)));
                }
            }
            else
            {
                ScrollView.SetActive(false);
                ScrollView_Over7.SetActive(true);
                // The bar is set to 0 now and again one frame later by ScrollBarZero, so it reads
                // 0 after the rows added this frame have been handled.
                Scroll_Bar.value = 0f;
                for (int i = 0; i < Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures.Count; i++)
                {
                    var obj = Instantiate(ListObject);
                    obj.transform.SetParent(Content_Over7.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    obj.GetComponent<BattleResultDimensionMissionClearListObjectController>().Init(Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasures[i], Singleton<BattleResultDataController>.Instance.DimensionMissionTreasure.treasure_value, (id, group) => StartCoroutine(GetItem(id, group)));
                }
                StartCoroutine("ScrollBarZero");
            }
            IsInit = true;
        }

        private IEnumerator ScrollBarZero()
        {
            // Yielding 0 waits one frame before the bar is reset again.
            yield return 0;
            Scroll_Bar.value = 0f;
        }

        private IEnumerator GetItem(int id, int group)
        {
            if (!IsInit) yield break;
            if (IsGet) yield break;
            // Set before any yield, so a second pick arriving in a later frame sees IsGet and
            // stops.
            IsGet = true;

            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            // The back button is disabled and its last event dropped while the request runs; it is
            // re-enabled after the response is handled.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            // This loading window is removed once the response has been processed.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            var QueryParams = new Dictionary<string, string>();
            QueryParams.Add("quest_id", Singleton<BattleResultDataManager>.Instance.QuestData.questId.ToString());
            QueryParams.Add("treasure_id", id.ToString());
            QueryParams.Add("group_id", group.ToString());
            QueryParams.Add("get_type", "2");

            // The using block disposes the request after the response has been read.
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + getUrl, QueryParams, true, true, null, true))
            {
                // Polls the request once per frame until it finishes.
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                var getItemList = new List<DimensionGetItemData>();
                // Each element of data.get_item becomes one DimensionGetItemData; an empty array
                // gives an empty list for the item popup.
                for (int i = 0; i < nr.JsonData["data"]["get_item"].Count; i++)
                {
                    var getItemData = new DimensionGetItemData();
                    getItemData.Set(nr.JsonData["data"]["get_item"][i]);
                    getItemList.Add(getItemData);
                }

                var pre = Instantiate(Singleton<BattleResultObject>.Instance.DimensionTreasureOpenPre);
                // The item popup is created only when the open object calls back; its last
                // argument destroys this popup, and EndAction from Init is passed on to it.
                pre.GetComponent<BattleResultDimensionTreasureOpenController>().Init(() =>
                {
                    var obj = Instantiate(Singleton<BattleResultObject>.Instance.DimensionGetItemPopup);
                    obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                    obj.GetComponent<BattleResultDimensionGetItemPopupController>().Init(1, getItemList, EndAction, () => { Destroy(this.gameObject); });
                });

                // Back button and loading window are restored as soon as the open object starts,
                // not when the item popup closes; IsGet stays true, so this popup accepts no
                // further pick.
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }
    }
}
