/*
 * Shows a stack of skill-name labels. Create spawns a label for the caster's player number, makes
 * it the first sibling, appends it to nameObjects (oldest first) and starts its timer. It then has
 * every label animate to its sibling index and trims the list to MaxViewNum. When a label's timer
 * ends, it calls TimeOverDestroy, which removes the head of the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// スキル名表示管理クラス
    /// </summary>
    public class SkillNameController : MonoBehaviour
    {
        [SerializeField]
        GameObject[] SkillNameUserPrefab;

        [SerializeField]
        private int MaxViewNum = 5;

        private List<SkillNameInfoController> nameObjects = new List<SkillNameInfoController>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// スキル名表示オブジェクト生成
        /// </summary>
        /// <param name="SkillName"></param>
        /// <param name="viewID"></param>
        public void Create(string SkillName, int viewID)
        {
            // The -1 maps a player number of 2 to prefab index 1.
            GameObject nameObj = Instantiate(SkillNameUserPrefab[PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[viewID]-1]);

            //親登録
            nameObj.transform.SetParent(gameObject.transform);

            RectTransform TransInfo = nameObj.GetComponent<RectTransform>();
            //オブジェクト位置初期化
            TransInfo.localPosition = Vector3.zero;
            //スケール初期化
            TransInfo.localScale = Vector3.one;

            //パラメータセット
            string name = SkillName;

            //セット
            SkillNameInfoController info = nameObj.GetComponent<SkillNameInfoController>();

            //一番最後の行にオブジェクトを登録
            nameObj.transform.SetAsFirstSibling();

            //管理用配列に登録
            nameObjects.Add(info);

            //表示
            info.SetData(name, TimeOverDestroy);

            //表示領域から押し出されるオブジェクトの移動先を変更
            AdvanceAnimationIndex();

            //表示領域から外れる数のオブジェクトを削除
            LimitObjectNum();
        }

        /// <summary>
        /// 表示に使っているオブジェクトの最終座標を変更
        /// </summary>
        private void AdvanceAnimationIndex()
        {
            if (nameObjects.Count != 0)
            {
                foreach (var action in nameObjects)
                {
                    if (action != null)
                    {
                        action.SetFlag();
                    }
                }
            }
        }

        private void LimitObjectNum()
        {
            if (nameObjects.Count > MaxViewNum)
            {
                // With 6 labels and MaxViewNum 5, DestroyNum is 1 and the oldest label, at index
                // 0, is removed.
                var DestroyNum = nameObjects.Count - MaxViewNum;

                for (int i = 0; i < DestroyNum; ++i)
                {
                    var du = nameObjects[i].gameObject;
                    Destroy(du);
                    nameObjects.RemoveAt(i);
                }
            }
        }

        private void TimeOverDestroy()
        {
            // Removes the head of the list, the oldest label still registered.
            var du = nameObjects[0].gameObject;
            Destroy(du);
            nameObjects.RemoveAt(0);
        }
    }
}
