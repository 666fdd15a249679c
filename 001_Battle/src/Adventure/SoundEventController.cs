/*
 * Plays skill sound cues through a CriAtomSource that is attached on first use. SetType binds a
 * character whose flags choose the cue sheet, and SetSkillId supplies an id and side for use
 * without a character. PlaySE then picks an ally or enemy cue sheet and plays the cue only if
 * CriSoundManager reports it loaded.
 */
using UnityEngine;

namespace Adventure {
  public class SoundEventController : MonoBehaviour {
    public int CurrentSkillId;
    public bool isEnemy;
    public bool isJobSkill;
    public bool isRangerJobSkill;
    private CriAtomSource speaker;
    private AdventureMiniCharaController CtrlChara;

    public void SetType(AdventureMiniCharaController ctrlChara) {
      CtrlChara = ctrlChara;
      isJobSkill = CtrlChara.isJobSkillEffectSe;
      isRangerJobSkill = CtrlChara.isRengerJobSkill;
    }

    public void SetSkillId(int id, bool isEne) {
      CurrentSkillId = id;
      isEnemy = isEne;
    }

    public void PlaySE(string cueID) {
      // Without a character or a skill id, there is nothing to choose a cue sheet from.
      if (CtrlChara == null && CurrentSkillId == 0) {
        return;
      }

      if (CtrlChara != null) {
        SetCharaSe(cueID);
      }
      else {
        SetSkillSe(cueID);
      }
    }

    private void SetCharaSe(string cueID) {
      // A skill id set here overrides the character's. Job skills add 10000 and ranger job skills
      // add 1000000, with the job check taking priority; for example, skill 123 as a job skill
      // uses sheet id 10123.
      int skillId = CurrentSkillId > 0 ? CurrentSkillId : CtrlChara.CurrentSkillId;
      if (!CtrlChara.isEffectSe || skillId <= 0) {
        return;
      }

      // The speaker is looked up or added once, then cached.
      if (speaker == null) {
        speaker = GetComponent<CriAtomSource>();
        if (speaker == null) {
          speaker = gameObject.AddComponent<CriAtomSource>();
        }
      }

      if (CtrlChara.chara_type == AdventureData.LoadType.MINI_CHARA) {
        speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetAllySkillCueSheetName(isJobSkill ? skillId + 10000 : isRangerJobSkill ? skillId + 1000000 : skillId);
      }
      else {
        speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetEnemySkillCueSheetName(isJobSkill ? skillId + 10000 : isRangerJobSkill ? skillId + 1000000 : skillId);
      }

      // If the cue sheet or cue is not loaded, nothing plays.
      if (!Singleton<CriSoundManager>.Instance.isLoadCueSheet(speaker.cueSheet, cueID)) {
        return;
      }

      speaker.use3dPositioning = true;
      speaker.player.Set3dListener(CriAtomListener.sharedNativeListener);
      speaker.cueName = cueID;
      speaker.Play();
    }

    private void SetSkillSe(string cueID) {
      if (speaker == null) {
        speaker = GetComponent<CriAtomSource>();
        if (speaker == null) {
          speaker = gameObject.AddComponent<CriAtomSource>();
        }
      }

      // The isEnemy flag from SetSkillId chooses the enemy cue sheet instead of the ally one.
      if (!isEnemy) {
        speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetAllySkillCueSheetName(CurrentSkillId);
      }
      else {
        speaker.cueSheet = Singleton<CriSoundManager>.Instance.GetEnemySkillCueSheetName(CurrentSkillId);
      }

      if (!Singleton<CriSoundManager>.Instance.isLoadCueSheet(speaker.cueSheet, cueID)) {
        return;
      }

      speaker.use3dPositioning = true;
      speaker.player.Set3dListener(CriAtomListener.sharedNativeListener);
      speaker.cueName = cueID;
      speaker.Play();
    }
  }
}
