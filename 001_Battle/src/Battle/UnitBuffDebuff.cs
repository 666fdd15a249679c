/*
 * Extends the base buff and debuff UI with a second, solo set of icons. Each override calls the
 * base first, then mirrors the result into two dictionaries keyed by the status value, one icon
 * per key, under BuffParentSolo or DebuffParentSolo. When a parent holds more than one icon, a
 * coroutine rotates them once a second. Entries leave the dictionaries through a callback passed
 * to SetDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class UnitBuffDebuff : BuffDebuffUIController
    {
        public GameObject BuffParentSolo;
        public GameObject DebuffParentSolo;

        private IEnumerator soloBuff;
        private IEnumerator soloDebuff;

        private Dictionary<int, BuffDebuffIcon> solobuffList = new Dictionary<int, BuffDebuffIcon>();
        private Dictionary<int, BuffDebuffIcon> solodebuffList = new Dictionary<int, BuffDebuffIcon>();

        /// <summary>
        /// Keys still in the passed collection get NoDestroy first. Every tracked icon then gets
        /// SetDestroy with RemoveSoloBuff, which removes its entry by key.
        /// </summary>
        protected override void DestroyBuff(ICollection<StatusChanges> buff)
        {
            base.DestroyBuff(buff);

            foreach (var key in buff)
            {
                if (this.solobuffList.ContainsKey((int)key))
                {
                    this.solobuffList[(int)key].NoDestroy();
                }
            }

            foreach (var icon in this.solobuffList.Values)
            {
                icon.SetDestroy(RemoveSoloBuff);
            }
        }

        protected override void InstansBuff(ICollection<StatusChanges> buff)
        {
            base.InstansBuff(buff);

            foreach (StatusChanges key in buff)
            {
                // Keys already tracked are skipped, so duplicates or repeated calls create no
                // second icon.
                if (!this.solobuffList.ContainsKey((int)key))
                {
                    var buffObj = Instantiate(IconPre);
                    // SetParent keeps the world transform by default, so local position and scale
                    // are reset to put the icon at the parent's origin at unit scale.
                    buffObj.transform.SetParent(this.BuffParentSolo.transform);
                    buffObj.transform.localPosition = Vector3.zero;
                    buffObj.transform.localScale = Vector3.one;

                    var icon = buffObj.GetComponent<BuffDebuffIcon>();
                    icon.SetStatusid((int)key);
                    // A cached texture is used when present; otherwise the image is downloaded
                    // from buffAndDebuffUrl with a kind suffix and the key.
                    if (this.buffTexture.ContainsKey((int)key))
                    {
                        icon.SetStatusImage(this.buffTexture[(int)key]);
                    }
                    else
                    {
                        StartCoroutine(DownloadIconImage(StatusIconKind.Buff, icon, buffAndDebuffUrl + "ib", (int)key));
                    }
                    this.solobuffList.Add((int)key, icon);
                    buffObj.transform.SetAsFirstSibling();
                }
            }
            // Only one rotation coroutine runs per list. It clears soloBuff when it finishes, so a
            // later call can start it again.
            if(this.soloBuff == null)
            {
                this.soloBuff = SoloRoopBuffImage();
                this.StartCoroutine(soloBuff);
            }
        }

        private void RemoveSoloBuff(int key)
        {
            this.solobuffList.Remove(key);
        }

        /// <summary>
        /// Debuff counterpart of DestroyBuff, with RemoveSoloDebuff as the callback.
        /// </summary>
        protected override void DestroyDebuff(ICollection<StatusAilment> debuff)
        {
            base.DestroyDebuff(debuff);

            foreach (StatusAilment key in debuff)
            {
                if (this.solodebuffList.ContainsKey((int)key))
                {
                    this.solodebuffList[(int)key].NoDestroy();
                }
            }

            foreach (var icon in this.solodebuffList.Values)
            {
                icon.SetDestroy(RemoveSoloDebuff);
            }
        }

        protected override void InstansDebuff(ICollection<StatusAilment> debuff)
        {
            base.InstansDebuff(debuff);

            foreach (StatusAilment key in debuff)
            {
                if (!this.solodebuffList.ContainsKey((int)key))
                {
                    var debuffObj = Instantiate(IconPre);
                    debuffObj.transform.SetParent(this.DebuffParentSolo.transform);
                    debuffObj.transform.localPosition = Vector3.zero;
                    debuffObj.transform.localScale = Vector3.one;

                    var icon = debuffObj.GetComponent<BuffDebuffIcon>();
                    icon.SetStatusid((int)key);
                    if (this.debuffTexture.ContainsKey((int)key))
                    {
                        icon.SetStatusImage(this.debuffTexture[(int)key]);
                    }
                    else
                    {
                        StartCoroutine(DownloadIconImage(StatusIconKind.Debuff, icon, buffAndDebuffUrl + "id", (int)key));
                    }
                    this.solodebuffList.Add((int)key, icon);
                    debuffObj.transform.SetAsFirstSibling();
                }
            }
            if (this.soloDebuff == null)
            {
                this.soloDebuff = SoloRoopDebuffImage();
                this.StartCoroutine(soloDebuff);
            }
        }

        private void RemoveSoloDebuff(int key)
        {
            this.solodebuffList.Remove(key);
        }

        /// <summary>
        /// Every second the last child moves to the front, so icons A, B, C become C, A, B. The
        /// loop ends, and the field is cleared, once one child or none remains.
        /// </summary>
        public IEnumerator SoloRoopBuffImage()
        {
            while (this.BuffParentSolo.transform.childCount > 1)
            {
                var sbling = this.BuffParentSolo.transform.GetChild(this.BuffParentSolo.transform.childCount - 1);
                sbling.SetAsFirstSibling();
                yield return new WaitForSeconds(1.0f);
            }
            this.soloBuff = null;
        }

        /// <summary>
        /// Same cycle for the debuff parent.
        /// </summary>
        public IEnumerator SoloRoopDebuffImage()
        {
            while (this.DebuffParentSolo.transform.childCount > 1)
            {
                var sbling = this.DebuffParentSolo.transform.GetChild(this.DebuffParentSolo.transform.childCount - 1);
                sbling.SetAsFirstSibling();
                yield return new WaitForSeconds(1.0f);
            }
            this.soloDebuff = null;
        }
    }
}
