/*
 * Fills the four party cards from a PartyData record, marks the leader, and refreshes the cards on
 * demand. Unit ids of 0 are empty slots; other ids must be keys of the user unit dictionary, or
 * the dictionary indexer throws. In tutorial 26 it lifts one card into the solo tutorial layer
 * with a cursor, leaving a copy in the party row.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyViewControllerV2 : MonoBehaviour
{
  //ユニットカード
  public PartyUnitControllerV2[] Unit;

  /// <summary>
  /// ユニットデータを設定
  /// </summary>
  public void Set(PartyData data, Dictionary<long, UserUnitData> Userunitdata, QuestComprehensionClass QuestComprehensionData)
  {

    // Id that marks an unset slot.
    long noUnit = 0;

    // Leader marks are set first, independent of which slots are filled.
    SetLeadericon(data);

    //設定されていない場合
    if (data.unit01_id == noUnit)
      Unit[0].Set(1);
    else
      Unit[0].Set(1, Userunitdata[data.unit01_id], QuestComprehensionData);

    // Cards get formation indices 1 to 4 in order. If slot 2 is empty its card is used for the
    // tutorial; otherwise an empty slot 3 is used, so at most one tutorial card is raised per
    // call.
    if (data.unit02_id == noUnit)
    {
      Unit[1].Set(2);
      TutorialParty01();
    }
    else
    {
      Unit[1].Set(2, Userunitdata[data.unit02_id], QuestComprehensionData);
    }

    if (data.unit03_id == noUnit)
    {
      Unit[2].Set(3);
      if (data.unit02_id != noUnit)
      {
        TutorialParty02();
      }
    }
    else
    {
      Unit[2].Set(3, Userunitdata[data.unit03_id], QuestComprehensionData);
    }

    if (data.unit04_id == noUnit)
      Unit[3].Set(4);
    else
      Unit[3].Set(4, Userunitdata[data.unit04_id], QuestComprehensionData);
  }

  /// <summary>
  /// ユニット数値を更新
  /// </summary>
  public void UpdateParty()
  {
    foreach (PartyUnitControllerV2 unit in Unit)
    {
      unit.UpdateUnit();
    }
  }

  /// <summary>
  /// リーダーマークを表示
  /// </summary>
  public void SetLeadericon(PartyData data)
  {

    // leaderIndex is 1-based: leaderIndex 2 lights the icon on Unit[1] and turns it off on every
    // other card.
    int i = 1;
    foreach (PartyUnitControllerV2 unit in Unit)
    {
      //リーダーのインデックスと色を切り替える
      if (data.leaderIndex == i)
      {
        unit.SetPlayserIcon(true);
      }
      else
      {
        unit.SetPlayserIcon(false);
      }

      i++;
    }
  }
  /// <summary>
  /// The real slot-2 card is moved under the tutorial controller's Unit object and gets the cursor
  /// 110 units above it, while a clone goes back into the party row 80 units right;
  /// CheckWorld2Tutorial later destroys the moved card.
  /// </summary>
  void TutorialParty01()
  {
    if (Singleton<GameDataManager>.Instance.userData.Tutorial != 26) return;
    Singleton<SoloObject>.Instance.TutorialParty01 = Unit[1].gameObject;
    GameObject tmp = GameObject.Instantiate(Singleton<SoloObject>.Instance.TutorialParty01);
    tmp.transform.SetParent(Unit[1].gameObject.transform.parent);
    Singleton<SoloObject>.Instance.TutorialParty01.transform.SetParent(Singleton<SoloTutorialController>.Instance.Unit.transform);
    var rect = tmp.GetComponent<RectTransform>();
    rect.localScale = Vector3.one;
    rect.localPosition = new Vector3(80f, 0f, 0f);
    var cursol = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(2);
    cursol.transform.SetParent(Singleton<SoloObject>.Instance.TutorialParty01.transform);
    var rect02 = cursol.GetComponent<RectTransform>();
    rect02.localPosition = new Vector3(0f, 110f, 0f);
    rect02.localScale = Vector3.one;
  }
  /// <summary>
  /// Same as TutorialParty01 for the slot-3 card, with its clone placed 80 units left.
  /// </summary>
  void TutorialParty02()
  {
    if (Singleton<GameDataManager>.Instance.userData.Tutorial != 26) return;
    Singleton<SoloObject>.Instance.TutorialParty02 = Unit[2].gameObject;
    GameObject tmp = GameObject.Instantiate(Singleton<SoloObject>.Instance.TutorialParty02);
    tmp.transform.SetParent(Unit[2].gameObject.transform.parent);
    Singleton<SoloObject>.Instance.TutorialParty02.transform.SetParent(Singleton<SoloTutorialController>.Instance.Unit.transform);
    var rect = tmp.GetComponent<RectTransform>();
    rect.localScale = Vector3.one;
    rect.localPosition = new Vector3(-80f, 0f, 0f);
    var cursol = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(2);
    cursol.transform.SetParent(Singleton<SoloObject>.Instance.TutorialParty02.transform);
    var rect02 = cursol.GetComponent<RectTransform>();
    rect02.localPosition = new Vector3(0f, 110f, 0f);
    rect02.localScale = Vector3.one;
  }
}
