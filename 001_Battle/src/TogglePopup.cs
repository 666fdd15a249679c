/*
 * A popup of toggles: Start registers a close action with ButtonEvent and with the back-button
 * manager, and links each toggle's value to its optional animator. InitCheck sets starting states
 * and jumps animators straight to loop clips. Closing waits for the close animation, then passes
 * the toggles to Callback and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UniRx;
using System.Linq;

public class TogglePopup : MonoBehaviourCustom
{
    [Serializable]
    public class ToggleObject
    {
        public Toggle toggle;
        public Animator toggleAnimator;
    }
    public List<ToggleObject> ToggleObjectList;
    public ButtonEvents ButtonEvent;
    public OnEventWaitAnimator CloseAnim;
    public UnityAction<List<Toggle>> Callback;

    protected virtual void Start()
    {
        ButtonEvent.Set(new List<UnityAction>(){
            () => {
                close();
                // The button path also removes the last back-button event after starting the
                // close.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            },
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, close);

        setToggleAnimator();
    }

    void setToggleAnimator()
    {
        for(int i=0;i<ToggleObjectList.Count;++i)
        {
            // Copies the loop variable so each subscription keeps its own index rather than the
            // final count.
            int index = i;
            ToggleObjectList[i].toggle
                .OnValueChangedAsObservable()
                .Select(x => index)
                .Subscribe(x =>
                {
                    if(ToggleObjectList[x].toggleAnimator != null)
                    {
                        ToggleObjectList[x].toggleAnimator.SetBool("SwitchFlag", ToggleObjectList[x].toggle.isOn);
                    }
                });
        }
    }

    public void InitCheck(List<bool> initCheckList)
    {
        for(int i=0; i< ToggleObjectList.Count; ++i)
        {
            // Toggles beyond the end of initCheckList keep their current state; extra list entries
            // are ignored.
            if(i >= initCheckList.Count)
            {
                continue;
            }
            ToggleObjectList[i].toggle.isOn = initCheckList[i];
            if(ToggleObjectList[i].toggleAnimator != null)
            {
                // For example, a toggle set on plays "Switch_On_Loop".
                var isSwitch = ToggleObjectList[i].toggle.isOn ? "On" : "Off";
                ToggleObjectList[i].toggleAnimator.Play(string.Format("Switch_{0}_Loop", isSwitch));
            }
        }
    }

    private void close()
    {
        // Back-button input stays disabled until the close animation ends, when the completion
        // action re-enables it.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            if(Callback != null)
            {
                // Callback receives the toggles in list order before the popup is destroyed.
                Callback(ToggleObjectList.Select(x => x.toggle).ToList());
            }
            Destroy(this.gameObject);
        });
    }

    public void Close()
    {
        close();
    }
}
