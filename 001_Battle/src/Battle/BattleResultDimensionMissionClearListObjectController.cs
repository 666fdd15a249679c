/*
 * Sets up one treasure row for the dimension mission-clear list. It writes the count, loads a box
 * texture named from the treasure id and group, and adds one icon for each detail entry to
 * IconParent. Tapping the row passes the id and group to the given action.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Battle
{
    public class BattleResultDimensionMissionClearListObjectController: MonoBehaviourCustom
    {
        public RawImage Image;
        public Text ValueText;
        public LimitingDistanceClick thisBtn;
        public Animator BonusAnimator;
        public GameObject IconParent;
        public GameObject IconPre;
        public void Init(DimensionTreasureData data, int value, UnityAction<int, int> action){
            ValueText.text = "×" + value;
            Image.GetComponent<UIAssetLoadController>().Load("ia" + data.id.Complete(4) + "_" + data.group.Complete(4) + "_box_tex", false, true);
            for(int i = 0; i < data.details.Count; i++){
                GameObject obj = Instantiate(IconPre);
                obj.transform.SetParent(IconParent.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(obj.GetComponent<RawImage>(), data.details[i].item_type, data.details[i].item_id);
            }
            // Clicks are dropped while the result skip is on, with two or more touches, or while
            // Escape is held. The subscription lives as long as this object.
            thisBtn.OnClick.AsObservable().Where(x => !Singleton<BattleResultSkipManager>.Instance.GetIsSkip() && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
                action(data.id, data.group);
            }).AddTo(this);
        }
    }
}
