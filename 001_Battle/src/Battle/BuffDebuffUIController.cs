/*
 * Keeps a row of buff icons and a row of debuff icons in step with one actor's status. The actor
 * is looked up each frame by view ID in the ally or enemy list of BattleSyncDataManager. When a
 * list's count differs from the icons shown, or the actor's change flag is set, a longer list adds
 * icons for new statuses. Otherwise a pass destroys icons whose status is gone. Textures are
 * fetched once per status as asset bundles, cached per kind and shared by later icons, and while a
 * row holds two or more icons a coroutine rotates them once a second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// BuffDebuffUIコントローラー
    /// </summary>
    public class BuffDebuffUIController : MonoBehaviour
    {
        /// <summary>
        /// Buffの親オブジェクト
        /// </summary>
        public GameObject BuffParent;

        /// <summary>
        /// Debuffの親オブジェクト
        /// </summary>
        public GameObject DebuffParent;

        /// <summary>
        /// アイコンプレハブ
        /// </summary>
        public GameObject IconPre;

        /// <summary>
        /// アクターの参照
        /// </summary>
        protected ActorStatus actor;

        /// <summary>
        /// ViewID
        /// </summary>
        protected int viewID;

        /// <summary>
        /// 敵判定
        /// </summary>
        protected bool isEnemy;

        /// <summary>
        /// バフ画像を表示しているコルーチン
        /// </summary>
        protected IEnumerator buffIE;

        /// <summary>
        /// デバフ画像を表示しているコルーチン
        /// </summary>
        protected IEnumerator debuffIE;

        /// <summary>
        /// バフとデバフ用Urlの前半部分
        /// </summary>
        protected string buffAndDebuffUrl = "/Image/icon/Status/";

        /// <summary>
        /// Buffのステータスのリスト
        /// </summary>
        protected Dictionary<int, BuffDebuffIcon> buffList = new Dictionary<int, BuffDebuffIcon>();

        /// <summary>
        /// Buffアイコンのテクスチャリスト
        /// </summary>
        protected Dictionary<int, Texture2D> buffTexture = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Status IDs with a download in progress, per kind. A second icon for the same status
        /// waits for that download instead of starting another.
        /// </summary>
        protected Dictionary<BuffDebuffUIController.StatusIconKind, List<int>> downloadIconList = 
            new Dictionary<BuffDebuffUIController.StatusIconKind, List<int>>();

        /// <summary>
        /// Debuffのステータスのリスト
        /// </summary>
        protected Dictionary<int, BuffDebuffIcon> debuffList = new Dictionary<int, BuffDebuffIcon>();

        /// <summary>
        /// Debuffアイコンのテクスチャリスト
        /// </summary>
        protected Dictionary<int, Texture2D> debuffTexture = new Dictionary<int, Texture2D>();

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="isEnemy"></param>
        public void Init(int viewID, bool isEnemy)
        {
            // Must run before any Update that should show icons, since viewID selects the actor.
            this.viewID = viewID;
            this.isEnemy = isEnemy;
        }

        // Start is called before the first frame update
        private void Start()
        {

        }

        // Update is called once per frame
        protected void Update()
        {
            // isEnemy picks which actor list the view ID is looked up in.
            if (!isEnemy)
            {
                UpdateStatusPlayer();
            }
            else
            {
                UpdateStatusEnemy();
            }
        }

        protected void UpdateStatusPlayer()
        {
            // Nothing is updated while no actor with this view ID exists.
            if (null == PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID))
            {
                return;
            }

            // A count mismatch catches additions and removals. The change flag catches a same-size
            // swap, where one status replaced another.
            if (this.buffList.Count != PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetBuffs().Count ||
                PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetBuffChangeStatus() == true)
            {
                UpdateBuff(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetBuffs());
            }

            if (debuffList.Count != PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetDebuffs().Count ||
                PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetDebuffChangeStatus() == true)
            {
                UpdateDebuff(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(viewID).Status.GetDebuffs());
            }
        }

        /// <summary>
        /// Same checks as UpdateStatusPlayer, reading the enemy list.
        /// </summary>
        protected void UpdateStatusEnemy()
        {
            if (null == PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID))
            {
                return;
            }

            if (this.buffList.Count != PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetBuffs().Count ||
                PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetBuffChangeStatus() == true)
            {
                UpdateBuff(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetBuffs());

            }

            if (debuffList.Count != PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetDebuffs().Count ||
                PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetDebuffChangeStatus() == true)
            {

                UpdateDebuff(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(viewID).Status.GetDebuffs());
            }
        }

        /// <summary>
        /// バフのステータスを変更する
        /// </summary>
        /// <param name="buff"></param>
        protected void UpdateBuff(ICollection<StatusChanges> buff)
        {
            // More shown statuses than icons means add; otherwise a removal pass runs. Enemies
            // show no Shield or Rage icon; allies keep the full count, as their solo icons show Rage.
            int shownCount = isEnemy ? buff.Count(item => item != StatusChanges.Shield && item != StatusChanges.Rage) : buff.Count;
            if (buffList.Count < shownCount)
            {
                InstansBuff(buff);
            }
            else
            {
                DestroyBuff(buff);
            }
        }

        /// <summary>
        /// バフのアイコンを破棄する処理
        /// </summary>
        /// <param name="buff"></param>
        protected virtual void DestroyBuff(ICollection<StatusChanges> buff)
        {
            // Icons whose status is still active are marked to survive the SetDestroy call below.
            foreach (StatusChanges item in buff)
            {
                if (buffList.ContainsKey((int)item))
                {
                    buffList[(int)item].NoDestroy();
                }
            }

            // Unity destroys objects after the current update, so RemoveBuff runs later from
            // OnDestroy and the dictionary is not changed while it is enumerated here.
            foreach (BuffDebuffIcon item in buffList.Values)
            {
                item.SetDestroy(RemoveBuff);
            }
        }

        /// <summary>
        /// バフのアイコンを生成する処理
        /// </summary>
        /// <param name="buff"></param>
        protected virtual void InstansBuff(ICollection<StatusChanges> buff)
        {
            // Enemy icons are never made for Shield or Rage.
            foreach (StatusChanges item in buff)
            {
                if (isEnemy && item == StatusChanges.Shield || item == StatusChanges.Rage)
                {
                    continue;
                }

                // Statuses that already have an icon are skipped, so only new statuses add icons.
                if (!buffList.ContainsKey((int)item))
                {
                    GameObject obj = Instantiate(IconPre);
                    obj.transform.SetParent(BuffParent.transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    BuffDebuffIcon icon = obj.GetComponent<BuffDebuffIcon>();
                    icon.SetStatusid((int)item);

                    // A cached texture is applied at once. Otherwise the icon shows a loading
                    // marker while the texture downloads.
                    if (buffTexture.ContainsKey((int)item))
                    {
                        icon.SetStatusImage(buffTexture[(int)item]);
                    }
                    else
                    {
                        // The bundle name is the prefix, "ib", the status ID padded to four digits
                        // and "_tex", so status 7 gives "/Image/icon/Status/ib0007_tex".
                        StartCoroutine(DownloadIconImage(StatusIconKind.Buff, icon, buffAndDebuffUrl + "ib", (int)item));
                    }

                    buffList.Add((int)item, icon);
                    // New icons go first among the siblings, at the start of the row.
                    obj.transform.SetAsFirstSibling();
                }
            }

            // Only one rotation coroutine runs per row. It clears buffIE itself when it stops, so
            // the next addition can start another.
            if (buffIE == null)
            {
                buffIE = RoopBuffImage();
                StartCoroutine(buffIE);
            }
        }

        /// <summary>
        /// バフを外す処理
        /// </summary>
        protected void RemoveBuff(int key)
        {
            // Called from an icon's OnDestroy with its status ID.
            buffList.Remove(key);
        }

        /// <summary>
        /// デバフのステータスを更新する
        /// </summary>
        /// <param name="debuff"></param>
        protected void UpdateDebuff(ICollection<StatusAilment> debuff)
        {
            // Debuffs are not filtered, so the raw counts are compared.
            if (debuffList.Count < debuff.Count)
            {
                InstansDebuff(debuff);
            }
            else
            {
                DestroyDebuff(debuff);
            }

        }

        /// <summary>
        /// デバフを破棄
        /// </summary>
        /// <param name="debuff"></param>
        protected virtual void DestroyDebuff(ICollection<StatusAilment> debuff)
        {
            // The same keep-then-destroy pass as DestroyBuff, for the debuff row.
            foreach (StatusAilment item in debuff)
            {
                if (debuffList.ContainsKey((int)item))
                {
                    debuffList[(int)item].NoDestroy();
                }
            }

            foreach (BuffDebuffIcon item in debuffList.Values)
            {
                item.SetDestroy(RemoveDebuff);
            }
        }

        /// <summary>
        /// アイコンを生成する
        /// </summary>
        /// <param name="debuff"></param>
        protected virtual void InstansDebuff(ICollection<StatusAilment> debuff)
        {
            foreach (StatusAilment item in debuff)
            {
                if (!debuffList.ContainsKey((int)item))
                {
                    GameObject obj = Instantiate(IconPre);
                    obj.transform.SetParent(DebuffParent.transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    BuffDebuffIcon icon = obj.GetComponent<BuffDebuffIcon>();
                    icon.SetStatusid((int)item);

                    if (debuffTexture.ContainsKey((int)item))
                    {
                        icon.SetStatusImage(debuffTexture[(int)item]);
                    }
                    else
                    {
                        // Debuff bundles use "id" in place of "ib", so status 12 gives
                        // "/Image/icon/Status/id0012_tex".
                        StartCoroutine(DownloadIconImage(StatusIconKind.Debuff, icon, buffAndDebuffUrl + "id", (int)item));
                    }

                    debuffList.Add((int)item, icon);
                    obj.transform.SetAsFirstSibling();
                }
            }

            // Starts the debuff rotation only if none is running.
            if (debuffIE == null)
            {
                debuffIE = RoopDebuffImage();
                StartCoroutine(debuffIE);
            }
        }

        protected IEnumerator DownloadIconImage(BuffDebuffUIController.StatusIconKind kind, BuffDebuffIcon obj, string url, int status)
        {
            // The loading marker is shown in both branches, whether this call downloads or waits.
            obj.Loading();
            if(!downloadIconList.ContainsKey(kind))
            {
                downloadIconList.Add(kind, new List<int>());
            }

            // The first request for a status downloads it. Later requests take the else branch and
            // read the cache once the download ends.
            if(!downloadIconList[kind].Contains(status))
            {
                downloadIconList[kind].Add(status);
                using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(
                                        url + string.Format("{0:D4}", status) + "_tex", true, false, 0, string.Empty))
                {
                    // Polled once per frame until the request reports done.
                    while (response.IsDone == false)
                    {
                        yield return 0;
                    }

                    //アイコンが存在するか確認
                    if(obj != null)
                    {
                        // The icon may be destroyed during the download, and Unity's null check
                        // then skips it. The texture is still cached below.
                        obj.SetStatusImage(response.AssetBundle as Texture2D);
                    }

                    if (kind == StatusIconKind.Buff)
                    {
                        buffTexture.Add(status, response.AssetBundle as Texture2D);
                    }
                    else
                    {
                        debuffTexture.Add(status, response.AssetBundle as Texture2D);
                    }

                    // Clearing the in-flight mark releases the waiting coroutines in the else
                    // branch.
                    downloadIconList[kind].Remove(status);
                }
            }
            else
            {
                // Waits on Waits.Wait between checks until another call's download for this status
                // finishes.
                while(downloadIconList[kind].Contains(status))
                {
                    yield return Waits.Wait;
                }

                // The waiting icon may have been destroyed meanwhile, in which case nothing is
                // applied.
                if (obj == null)
                {
                    yield break;
                }

                if (kind == StatusIconKind.Buff)
                {
                    obj.SetStatusImage(buffTexture[status]);
                }
                else
                {
                    obj.SetStatusImage(debuffTexture[status]);
                }
            }
        }

        /// <summary>
        /// デバフを外す処理
        /// </summary>
        /// <param name="key"></param>
        protected void RemoveDebuff(int key)
        {
            debuffList.Remove(key);
        }

        /// <summary>
        /// バフのUIの更新処理
        /// </summary>
        public IEnumerator RoopBuffImage()
        {
            // Each second the last child moves to the front, so A, B, C becomes C, A, B. The loop
            // ends at one child or none, and clearing the field lets InstansBuff start a new
            // rotation.
            while (this.BuffParent.transform.childCount > 1)
            {
                Transform trans = BuffParent.transform.GetChild(BuffParent.transform.childCount - 1);
                trans.SetAsFirstSibling();
                yield return new WaitForSeconds(1);
            }

            this.buffIE = null;
        }

        /// <summary>
        /// デバフのUI更新処理
        /// </summary>
        public IEnumerator RoopDebuffImage()
        {
            // Same rotation for the debuff row.
            while (DebuffParent.transform.childCount > 1)
            {
                Transform trans = DebuffParent.transform.GetChild(DebuffParent.transform.childCount - 1);
                trans.SetAsFirstSibling();
                yield return new WaitForSeconds(1);
            }

            this.debuffIE = null;
        }

        public void AllRemove()
        {
            // Every icon is destroyed unless NoDestroy was called on it after its last SetDestroy.
            // The dictionaries are emptied through OnDestroy afterwards.
            foreach (BuffDebuffIcon item in debuffList.Values)
            {
                item.SetDestroy(RemoveDebuff);
            }

            foreach (BuffDebuffIcon item in buffList.Values)
            {
                item.SetDestroy(RemoveBuff);
            }
        }

        /// <summary>
        /// Selects which texture cache and in-flight list a download uses.
        /// </summary>
        protected enum StatusIconKind
        {
            Buff,   //バフ
            Debuff  //デバフ
        }
    }
}
