/*
 * Holds shared unit-screen state: the background image, copied party data, the previous party id
 * and number, and the skill-upgrade tutorial flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnitV2
{
    public class UnitV2Data : Singleton<UnitV2Data>
    {
        public Image BackGround;

        public List<PartyData> CopyData = new List<PartyData>();

        public long PrevPartyId;
        public int PrevPartyNum;

        public bool isSkillUpGradeTutorial;
    }
}
