/*
 * Drives the user name popup. On start it opens the popup animation and fills the input with one
 * of ten default names chosen at random. Submitting sends the name to the profile API inside a
 * coroutine while a loading window is shown. On success it saves tutorial progress, makes a plugin
 * call, plays the close animation and destroys the popup. isSaving is shared by the click handler
 * and the coroutine and allows only one save at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// ユーザーネーム入力画面のコールバック制御
/// </summary>
public class UserNamePopupController : MonoBehaviourCustom
{

    private string[] DefaultNames = new string[]
    {
        "マテウス",
        "ランセル",
        "エクム",
        "クルーゲ",
        "ペステル",
        "ウムト",
        "レムテ",
        "ゲオルク",
        "サネス",
        "ゼノン"
    };

    private bool isSaving;

    private void Start()
    {
        Animator anim = GetComponent<Animator>();
        anim.SetBool("UserNameFlag", true);

        PopupObjects obj = GetComponent<PopupObjects>();
        var random = new System.Random();
        // random.Next(10) returns 0 to 9, matching the ten entries; if the array length changes,
        // this bound must change with it.
        obj.inputFieldFix.text = DefaultNames[random.Next(10)];


        // A save in flight blocks further clicks until it fails; multi-touch, Escape and empty or
        // newline-led input are filtered out before the save starts.
        obj.positiveBtn.OnClickAsObservable()
            .Where(_ => UnityEngine.Input.touchCount < 2)
            .Where(_ => !UnityEngine.Input.GetKey(KeyCode.Escape))
            .Where(_ => obj.inputFieldFix.text.Length > 0)
            .Where(_ => obj.inputFieldFix.text[0] != '\n')
            .Where(_ => !isSaving)
            .First()
            .Repeat()
            .Subscribe(_ => 
            {
                // Set before the request starts and cleared only when the response fails; on
                // success it stays set because the popup is destroyed.
                isSaving = true;
                SaveUserName(obj.inputFieldFix.text, () =>
                {
                    Singleton<AdventureController>.Instance.SaveUserTutorialData(TutorialController.TutorialType.TUTO_SCENARIO_2, delegate
                    {
                        FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "4");
                        obj.closeAnim.WaitBooleanEndEvent("UserNameFlag", false, delegate
                        {
                            Destroy(gameObject);
                        });
                    });
                });
            });


        // When editing ends, a name that is empty, starts with a newline or is only whitespace
        // clears the field and disables the button.
        obj.inputFieldFix.onEndEdit.AsObservable().Subscribe(delegate(string Name)
        {
            string text = Name.Trim();
            if (Name.Length > 0 && Name[0] != '\n' && text.Length > 0)
            {
                obj.positiveBtn.interactable = true;
            }
            else
            {
                obj.inputFieldFix.text = string.Empty;
                obj.positiveBtn.interactable = false;
            }
        });

    }

    public void SaveUserName(string name, UnityEngine.Events.UnityAction callback)
    {
        StartCoroutine(saveUserProfile(name, null, -1, callback));
    }

    /// <summary>
    /// ユーザープロフィールセット
    /// </summary>
    private IEnumerator saveUserProfile(string name = null, string comment = null, int icon_id = -1, UnityEngine.Events.UnityAction callback = null)
    {
        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/user/profile/set";

        var param = new Dictionary<string, string>();
        // Only non-empty values are sent, and icon_id only when it is positive, so the -1 from
        // SaveUserName leaves the icon out and updates just the name.
        if (name != null && name != string.Empty)
        {
            param.Add("name", name);
        }

        if (comment != null && comment != string.Empty)
        {
            param.Add("comment", comment);
        }

        if (icon_id > 0)
        {
            param.Add("icon_id", icon_id.ToString());
        }

        Singleton<AdventureController>.Instance.MakeSmallLoadingWindow();

        // The response is checked once per frame until it is done, and the using block disposes it
        // when the coroutine leaves the block.
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(url, param))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            // The loading window closes either way; on error the name can be submitted again.
            Singleton<AdventureController>.Instance.DestroyLoadingWindow();
            if (response.Error == null)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                isSaving = false;
            }
        }
    }

}
