/*
 * Shows up to five magic traits of an accessory, each slot locked or unlocked by the accessory's
 * rank. Set copies the five magic ids from the accessory master data. Observe reads that list, so
 * it must run after Set, and then fills the text slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccessoryMagicViewV2 : MonoBehaviourCustom
{
    /// <summary>
    /// MagicObj
    /// </summary>
    [Serializable]
    public class MagicObj
    {
        public Text MagicText;
        public GameObject KeyLocks;

        public void SetActive(bool active)
        {
            MagicText.gameObject.SetActive(active);
            KeyLocks.SetActive(active);
        }
    }
    List<int> magicIds;
    public UserAccessoryData userAccessory { private get; set; }
    public List<MagicObj> MagicObjects;

    public void Set(UserAccessoryData userAccessory)
    {
        this.userAccessory = userAccessory;

        magicIds = new List<int>
        {
            userAccessory.accessoryDM.magic1,
            userAccessory.accessoryDM.magic2,
            userAccessory.accessoryDM.magic3,
            userAccessory.accessoryDM.magic4,
            userAccessory.accessoryDM.magic5,
        };

    }

    public void Observe()
    {
        SetActiveTexts(true);

        // 魔法データは5個あるが、0IDは強制的に隔している
        for (int i = 0; i < magicIds.Count; ++i)
        {
            // When fewer than five MagicObjects are assigned, the remaining ids are skipped.
            if (MagicObjects.Count <= i) break;

            if (magicIds[i] == 0)
            {
                MagicObjects[i].SetActive(false);
                continue;
            }

            MagicObjects[i].SetActive(true);

            string traitStr = Singleton<TraitFactory>.Instance.GetTrait(magicIds[i], CacheManager.EnchantMasterData).GetTraitStr();

            // Slots below the rank are unlocked: rank 2 shows slots 0 and 1 in white, and slots 2
            // to 4 in gray with the lock.
            bool get = i < userAccessory.rank;

            // Lock管理
            MagicObjects[i].MagicText.text = traitStr;
            MagicObjects[i].MagicText.color = get ? Color.white : Color.gray;

            MagicObjects[i].KeyLocks.SetActive(!get);
        }
    }

    public void SetActiveTexts(bool active)
    {
        foreach (var item in MagicObjects)
        { item.SetActive(active); }
    }
}
