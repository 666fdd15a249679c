using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Adventure;

public class AdventureUIController : MonoBehaviourCustom
{
    /// <summary>
    /// Holds Screen and ScreenOut in their wait loops while true. Inside this class it is lowered
    /// only by a wait=0 parameter; it is public, so other code that holds this controller can lower
    /// it too.
    /// </summary>
    public bool isScreenWait;
    /// <summary>
    /// Raised by Shake only for its wait_time delay, not for the length of the shake itself, which
    /// can go on after the flag drops.
    /// </summary>
    public bool isShake;
    /// <summary>
    /// Raised by ShakeMiniChara for its wait_time delay only; the mini character's own shake may
    /// last longer.
    /// </summary>
    public bool isMiniShake;
    /// <summary>
    /// Raised by ShakeEffect for its wait_time delay only.
    /// </summary>
    public bool isEffectShake;
    /// <summary>
    /// Raised at the start of CharaColor and lowered inside this class only by wait=0.
    /// </summary>
    public bool isCharaColor;
    /// <summary>
    /// True from the start of UserNamePopup until the popup object has been destroyed.
    /// </summary>
    public bool isUserName;
    /// <summary>
    /// Raised only by wait=1 in CoverBgColor. No code in this class lowers it, so a CoverBgColor
    /// that waits keeps waiting until other code clears it.
    /// </summary>
    public bool isCoverBg;
    /// <summary>
    /// Scales the power given to Shake(float, int) before it reaches the camera; a power of 2
    /// becomes a starting strength of 0.6.
    /// </summary>
    private const float shakePowerFactor = 0.3f;
    /// <summary>
    /// Strength lost per second of Time.deltaTime in ShakeCamera; with a 0.02 s step each pass
    /// takes off 0.06.
    /// </summary>
    private const float decreaseFactor = 3f;
    /// <summary>
    /// Rest position of the background, sampled by Shake when a new scene shake starts. CtrlShake
    /// offsets from it, and CtrlShake and StopSceneShake write it back.
    /// </summary>
    private Vector3 CurrentBgPos;
    /// <summary>
    /// Rest position of the mini character layer, sampled and restored together with CurrentBgPos.
    /// </summary>
    private Vector3 CurrentMiniPos;
    /// <summary>
    /// Rest position of the character image content. Its shake offset is 100 times that of the
    /// other two layers.
    /// </summary>
    private Vector3 CurrentImagePos;
    /// <summary>
    /// Handle of the CtrlShake coroutine that is running, or null when no scene shake runs;
    /// StopSceneShake uses it to stop and undo the shake.
    /// </summary>
    private IEnumerator oldShake;
    /// <summary>
    /// Next key for NowBgParticle while fixParticle walks the background; Stop resets it to 0
    /// before the walk, so keys run 0, 1, 2 in visit order.
    /// </summary>
    private int psCount;

    /// <summary>
    /// Fades in a screen layer and, unless wait=0, yields until isScreenWait drops. Parameters are
    /// id (default 0), direction (1), r, g, b and a on a 0 to 255 scale (default opaque black) and
    /// time (default 300). The new layer is stored in SaveScreen under its id, where ScreenOut and
    /// ShowWindow look for it.
    /// </summary>
    public IEnumerator Screen()
    {
        // The scan starts one character before the current read position. It ends on the closing
        // ']', or at the end of the text if there is none, and that is where the counter is left
        // for the caller.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        float r = 0;
        float g = 0;
        float b = 0;
        float a = 255;
        int direction = 1;
        float time = 300;
        isScreenWait = true;
        // The whole command is read before anything is created, so parameters may come in any
        // order. A command with no parameters keeps every default.
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            // A ',' starts a parameter in the form name=value; any other character is passed over
            // by the outer loop.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                // Collects the name up to '='. The name scan stops only at '=' or at the end of
                // the text, not at ']', so every name must be followed by '='.
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                // Unknown names match no case and are dropped, and the outer loop then steps over
                // their values character by character.
                switch (param)
                {
                    case "id":
                        // GetInt and GetFloat are called while the counter sits on the '=' that
                        // ends the name.
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "direction":
                        direction = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "r":
                        r = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "g":
                        g = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "b":
                        b = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "a":
                        a = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        // Only a wait value of 0 turns the wait off; any other value leaves
                        // isScreenWait raised.
                        if (wait == 0)
                        {
                            isScreenWait = false;
                        }
                        break;
                }
            }
            // Steps past the character just handled. After a parameter this is whatever character
            // the value reader left the counter on.
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        GameObject obj = Singleton<AdventureController>.Instance.ctrlInstance.InstanceScreen(id);
        Singleton<AdventureController>.Instance.ctrlData.SaveScreen.Add(id, obj);
        // The screen object gets this controller as CtrlUI and its id before the fade starts.
        AdventureScreenController CtrlScreen = obj.GetComponent<AdventureScreenController>();
        CtrlScreen.CtrlUI = this;
        CtrlScreen.id = id;
        // Channels are divided by 255 to give Unity's 0 to 1 colors: r=255, g=128, b=0, a=255
        // gives (1, 0.502, 0, 1). The current value of isScreenWait is passed to the fade.
        StartCoroutine(CtrlScreen.ScreenFadein(time, new Color(r / 255, g / 255, b / 255, a / 255), direction, isScreenWait));
        // Showing screen id 0 also destroys the existing UIScreen object and clears the reference,
        // so the check also guards against destroying it twice.
        if (id == 0 && Singleton<AdventureController>.Instance.ctrlObj.UIScreen != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.UIScreen);
            Singleton<AdventureController>.Instance.ctrlObj.UIScreen = null;
        }
        // Yields one frame at a time until isScreenWait is false; with wait=0 it is already false,
        // so the method ends at once.
        while (isScreenWait)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Fades out the screen layer saved under id (default 0) with direction (1) and time (300), and
    /// waits the same way Screen does unless wait=0. The layer must have been stored by an earlier
    /// Screen command.
    /// </summary>
    public IEnumerator ScreenOut()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        int direction = 1;
        float time = 300;
        this.isScreenWait = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "direction":
                        direction = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        if (wait == 0)
                        {
                            isScreenWait = false;
                        }
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // The entry stays in SaveScreen after the fade-out starts, so ShowWindow still counts this
        // layer when it finds the highest sibling index.
        GameObject obj = Singleton<AdventureController>.Instance.ctrlData.SaveScreen[id];
        AdventureScreenController CtrlScreen = obj.GetComponent<AdventureScreenController>();
        // Same wait handling as Screen: the fade receives isScreenWait, and the loop below yields
        // while the flag stays raised.
        StartCoroutine(CtrlScreen.ScreenFadeOut(time, direction, isScreenWait));
        while (isScreenWait)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Turns on every name window in ST_Dic. With front=1 each one is also moved to just after the
    /// highest sibling index among the saved screen layers; any other value, or no value, leaves
    /// their order alone.
    /// </summary>
    public void ShowWindow()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int front = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "front":
                        front = Singleton<AdventureController>.Instance.GetInt();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // Starts at 0, so with no saved screens, or with all of them at index 0, front=1 moves the
        // windows to index 1. With screens at indexes 3 and 5 they go to 6.
        int maxSibling = 0;
        foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SaveScreen)
        {
            int t = pair.Value.transform.GetSiblingIndex();
            if (maxSibling < t)
            {
                maxSibling = t;
            }
        }
        //名前ウィンドウの表示
        foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.ST_Dic)
        {
            pair.Value.SetActive(true);
            if (front == 1)
            {
                // Each window is given the same target index in turn.
                pair.Value.transform.SetSiblingIndex(maxSibling + 1);
            }
        }
    }

    /// <summary>
    /// Turns off every name window in ST_Dic. Parameters are not read; the scan only moves the
    /// counter to the closing ']'.
    /// </summary>
    public void HideWindow()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                        	break;
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        //名前ウィンドウの非表示
        foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.ST_Dic)
        {
            pair.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Shakes the character image content, background and mini character layer together. Parameters
    /// are power (default 1), time and max_time in milliseconds, and wait_time in milliseconds,
    /// which is how long isShake stays raised. power=0 and time=0 together stop a running shake and
    /// put the layers back.
    /// </summary>
    public IEnumerator Shake()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        // Because power defaults to 1 and time to 0, a command with no parameters starts a shake
        // that does not end on its own.
        float power = 1;
        float time = 0;
        float maxTime = 0;
        float waitTime = 0;
        isShake = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "power":
                        power = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "max_time":
                        maxTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait_time":
                        waitTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // Rest positions are only recaptured when a new shake starts. A stop request (both zero)
        // must keep the earlier positions so CtrlShake can restore them. A previous shake that is
        // still running is stopped and its layers put back first, so positions are sampled at rest.
        StopSceneShake();
        if (power != 0 || time != 0)
        {
            CurrentImagePos = Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent.transform.localPosition;
            CurrentBgPos = Singleton<AdventureController>.Instance.ctrlObj.Bg.transform.localPosition;
            CurrentMiniPos = Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform.localPosition;
        }
        // The coroutine object is created here but does not run until StartCoroutine below.
        IEnumerator shake = CtrlShake(power, time, maxTime);
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
        }
        // Kept so a later Shake command or Shake(float, int) can stop this run through
        // StopSceneShake.
        oldShake = shake;
        StartCoroutine(shake);
        // wait_time is in milliseconds: 500 holds the scenario for 0.5 s, while the shake itself
        // keeps its own timing.
        yield return new WaitForSeconds(waitTime / 1000);
        isShake = false;
    }

    /// <summary>
    /// Moves the three scene layers by a pseudo-random offset once per fixed update. time limits
    /// the run to a number of steps, max_time ramps the strength up from a low start, and the
    /// layers are put back at their rest positions when it ends. With time=0 and power not zero it
    /// runs until stopped from outside.
    /// </summary>
    private IEnumerator CtrlShake(float power, float time, float max_time)
    {
        // The stop request only restores the rest positions saved by an earlier Shake; it does not
        // stop another coroutine itself.
        if (time == 0 && power == 0)
        {
            Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent.transform.localPosition = CurrentImagePos;
            Singleton<AdventureController>.Instance.ctrlObj.Bg.transform.localPosition = CurrentBgPos;
            Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform.localPosition = CurrentMiniPos;
            oldShake = null;
            yield break;
        }
        // A power of 1 gives a base strength of 0.01.
        float mainPower = 0.01f * power;
        float timeCount = 0;
        // Turns milliseconds into a step count at the target frame rate: time=500 at 60 fps gives
        // 30 steps. With time=0 the count is 0, which disables the limit below.
        float maxTimeCount = ((time / 1000) * Application.targetFrameRate);
        float rate = mainPower;
        float maxPower = mainPower;
        if (max_time != 0)
        {
            // Divides by (max_time/1000)*fps. For example, max_time=1000 at 60 fps starts at a
            // sixtieth of the strength and ramps up to it.
            mainPower /= (max_time / 1000) * Application.targetFrameRate;
            rate = mainPower;
        }
        // Each step builds a new Random from an increasing seed, so the offset sequence is the
        // same on every run.
        int seed = 10;
        while (true)
        {
            System.Random r = new System.Random(seed++);
            // Next(-5, 5) returns -5 to 4, so with power 1 the offset ranges from -0.05 to 0.04.
            // Both x and y get the same offset, so the layers move along a diagonal.
            float shakePower = r.Next(-5, 5) * mainPower;
            // The character content moves 100 times as far as the other layers: an offset of -0.03
            // moves it by -3 units and the background by -0.03.
            Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent.transform.localPosition = new Vector3(CurrentImagePos.x + shakePower * 100, CurrentImagePos.y + shakePower * 100, CurrentImagePos.z);
            Singleton<AdventureController>.Instance.ctrlObj.Bg.transform.localPosition = new Vector3(CurrentBgPos.x + shakePower, CurrentBgPos.y + shakePower, CurrentBgPos.z);
            Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform.localPosition = new Vector3(CurrentMiniPos.x + shakePower, CurrentMiniPos.y + shakePower, CurrentMiniPos.z);
            // Checked after the layers are moved, so a run with a limit of 30 steps moves them 31
            // times before the break.
            if(maxTimeCount != 0 && timeCount >= maxTimeCount)
            {
                break;
            }
            timeCount++;
            // Keeps the seed between 10 and 10000 on long or endless runs.
            if (seed > 10000)
            {
                seed = 10;
            }
            // Only grows while below maxPower, so a start lowered by max_time ramps back up to
            // full strength.
            if (mainPower < maxPower)
            {
                mainPower += rate;
            }
            // Steps once per physics step, not per rendered frame, while the step count above is
            // based on the target frame rate.
            yield return new WaitForFixedUpdate();
        }
        // Only reached when the step limit is hit. A run stopped from outside goes through
        // StopSceneShake, which restores the layers itself.
        Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent.transform.localPosition = CurrentImagePos;
        Singleton<AdventureController>.Instance.ctrlObj.Bg.transform.localPosition = CurrentBgPos;
        Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform.localPosition = CurrentMiniPos;
        // Clears the handle on completion. A caller that stops a shake from outside restores the
        // layers and clears it, and StopCoroutine on an ended coroutine is harmless.
        oldShake = null;
    }

    /// <summary>
    /// Stops a running scene shake and puts its layers back at their rest positions.
    /// </summary>
    private void StopSceneShake()
    {
        // Does nothing when no scene shake is recorded, so it can be called before every new shake
        // without a check.
        if (oldShake == null)
        {
            return;
        }
        StopCoroutine(oldShake);
        oldShake = null;
        Singleton<AdventureController>.Instance.ctrlObj.CharaImageContent.transform.localPosition = CurrentImagePos;
        Singleton<AdventureController>.Instance.ctrlObj.Bg.transform.localPosition = CurrentBgPos;
        Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform.localPosition = CurrentMiniPos;
    }

    /// <summary>
    /// Passes power, time and max_time to one mini character's own shake and raises isMiniShake for
    /// wait_time milliseconds. The character is looked up by id (default 0) in SetMiniChara or
    /// SetEnemy.
    /// </summary>
    public IEnumerator ShakeMiniChara(AdventureData.LoadType type)
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        float power = 1;
        float time = 0;
        float maxTime = 0;
        float waitTime = 0;
        isMiniShake = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "power":
                        power = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "max_time":
                        maxTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait_time":
                        waitTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        AdventureMiniCharaController CtrlMini;
        // MINI_CHARA reads SetMiniChara; every other LoadType reads SetEnemy.
        if(type == AdventureData.LoadType.MINI_CHARA)
        {
            CtrlMini = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].GetComponent<AdventureMiniCharaController>();
        }else
        {
            CtrlMini = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].GetComponent<AdventureMiniCharaController>();

        }
        CtrlMini.SetShake(power, time, maxTime);
        yield return new WaitForSeconds(waitTime / 1000);
        isMiniShake = false;
    }

    /// <summary>
    /// Passes power, time and max_time to the effect stored under id (default 0) in SetEffect and
    /// raises isEffectShake for wait_time milliseconds; the shake itself is run by the effect
    /// object.
    /// </summary>
    public IEnumerator ShakeEffect()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        float power = 1;
        float time = 0;
        float maxTime = 0;
        float waitTime = 0;
        isEffectShake = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "power":
                        power = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "max_time":
                        maxTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait_time":
                        waitTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        AdventureEffectController CtrlEffect = Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].GetComponent<AdventureEffectController>();
        CtrlEffect.SetShake(power, time, maxTime);
        yield return new WaitForSeconds(waitTime / 1000);
        isEffectShake = false;
    }

    /// <summary>
    /// Tints one mini character or enemy, picked by id and type as in ShakeMiniChara, using a body
    /// color and a particle color. Defaults are 128 grey for the body, 255 white for the particles,
    /// alpha 255 and time and flash 0. The CtrlUI reference is set only if the character has none
    /// yet.
    /// </summary>
    public IEnumerator CharaColor(AdventureData.LoadType type)
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        float r = 128;
        float g = 128;
        float b = 128;
        float pr = 255;
        float pg = 255;
        float pb = 255;
        float a = 255;
        float time = 0;
        float flash = 0;
        isCharaColor = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "r":
                        r = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "g":
                        g = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "b":
                        b = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "particle_r":
                        pr = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "particle_g":
                        pg = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "particle_b":
                        pb = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "a":
                        a = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "flash":
                        flash = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        if (wait == 0)
                        {
                            isCharaColor = false;
                        }
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // MINI_CHARA reads SetMiniChara; any other LoadType reads SetEnemy.
        AdventureMiniCharaController CtrlMini = null;
        if (type == AdventureData.LoadType.MINI_CHARA)
        {
            CtrlMini = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].GetComponent<AdventureMiniCharaController>();
        }
        else
        {
            CtrlMini = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].GetComponent<AdventureMiniCharaController>();

        }
        if (CtrlMini.CtrlUI == null)
        {
            CtrlMini.CtrlUI = this;
        }
        // Channels are expected on a 0 to 255 scale and are cast to bytes. The single a value is
        // used as the alpha of both colors.
        CtrlMini.SetCharaColor(new Color32((byte)r, (byte)g, (byte)b, (byte)a), new Color32((byte)pr, (byte)pg, (byte)pb, (byte)a), time, flash);
        // Yields only once, for a single frame, when isCharaColor is still raised; unlike Screen
        // it does not loop on the flag.
        if (isCharaColor)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Pauses or resumes background particles, mini characters and enemies. Each of bg, mini_chara
    /// and enemy takes 0 to stop or 1 to resume, and every other value leaves that group unchanged.
    /// All three default to 0, so a command with no parameters stops all three.
    /// </summary>
    public void Stop()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int bg_f = 0;
        int mini_f = 0;
        int enemy_f = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "bg":
                        bg_f = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "mini_chara":
                        mini_f = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "enemy":
                        enemy_f = Singleton<AdventureController>.Instance.GetInt();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        if (bg_f == 0)
        {
            //BGパーティクルストップ
            if (!Singleton<AdventureController>.Instance.ctrlData.isStopBg)
            {
                Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Clear();
                psCount = 0;
                // Unity's GetComponentInChildren checks the object itself first, so this returns
                // the background's own transform, and fixParticle walks its descendants, not the
                // background itself.
                Transform children = Singleton<AdventureController>.Instance.ctrlObj.Bg.GetComponentInChildren<Transform>();
                fixParticle(children);
                foreach (KeyValuePair<int, ParticleSystem> pair in Singleton<AdventureController>.Instance.ctrlData.NowBgParticle)
                {
                    pair.Value.Pause();
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.isStopBg = true;
        }
        else if (bg_f == 1)
        {
            //BGパーティクル再始動
            if (Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Count != 0)
            {
                foreach (KeyValuePair<int, ParticleSystem> pair in Singleton<AdventureController>.Instance.ctrlData.NowBgParticle)
                {
                    pair.Value.Play();
                }
                Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Clear();
            }
            Singleton<AdventureController>.Instance.ctrlData.isStopBg = false;
        }
        // The mini characters are stopped every time, even when isStopMini is already set.
        if (mini_f == 0)
        {
            //ミニキャラストップ
            Singleton<AdventureController>.Instance.ctrlData.isStopMini = true;
            foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SetMiniChara)
            {
                pair.Value.GetComponent<AdventureMiniCharaController>().StopAnimation();
            }
        }
        else if (mini_f == 1)
        {
            //ミニキャラ再稼働
            if (Singleton<AdventureController>.Instance.ctrlData.isStopMini)
            {
                foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SetMiniChara)
                {
                    pair.Value.GetComponent<AdventureMiniCharaController>().StopOffAnimation();
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.isStopMini = false;
        }
        // For enemies only the flag is raised; the enemy objects are not called here.
        if (enemy_f == 0)
        {
            //敵ストップ
            Singleton<AdventureController>.Instance.ctrlData.isStopEnemy = true;
        }
        else if (enemy_f == 1)
        {
            //敵再稼働
            if (Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)
            {
                foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SetEnemy)
                {
                    pair.Value.GetComponent<AdventureMiniCharaController>().StopOffAnimation();
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.isStopEnemy = false;
        }
    }

    /// <summary>
    /// Walks the hierarchy depth first, parent before children, and adds each ParticleSystem it
    /// meets under the next psCount key. The caller must reset psCount and clear NowBgParticle
    /// first, or a key may already be taken.
    /// </summary>
    private void fixParticle(Transform children)
    {
        foreach (Transform child in children)
        {
            ParticleSystem particle = child.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Add(psCount, particle);
                ++psCount;
            }
            fixParticle(child);
        }
    }

    /// <summary>
    /// Resumes everything stopped by Stop: mini characters and enemies whose flags are set, then
    /// every recorded background particle system, and then clears all three flags. Parameters are
    /// not read; the scan only moves the counter to ']'.
    /// </summary>
    public void StopOff()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                        	break;
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        if (Singleton<AdventureController>.Instance.ctrlData.isStopMini)
        {
            //ミニキャラ再稼働
            foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SetMiniChara)
            {
                pair.Value.GetComponent<AdventureMiniCharaController>().StopOffAnimation();
            }
        }
        if (Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)
        {
            //敵再稼働
            foreach (KeyValuePair<int, GameObject> pair in Singleton<AdventureController>.Instance.ctrlData.SetEnemy)
            {
                pair.Value.GetComponent<AdventureMiniCharaController>().StopOffAnimation();
            }
        }
        //BGパーティクル再始動
        if (Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Count != 0)
        {
            foreach (KeyValuePair<int, ParticleSystem> pair in Singleton<AdventureController>.Instance.ctrlData.NowBgParticle)
            {
                pair.Value.Play();
            }
            Singleton<AdventureController>.Instance.ctrlData.NowBgParticle.Clear();
        }
        Singleton<AdventureController>.Instance.ctrlData.isStopBg = false;
        Singleton<AdventureController>.Instance.ctrlData.isStopMini = false;
        Singleton<AdventureController>.Instance.ctrlData.isStopEnemy = false;
    }

    /// <summary>
    /// Sets whether the skip button can be pressed. Only enable_flg=0 disables it; any other value,
    /// or no parameter, enables it. If no skip button is set, the command only moves the counter.
    /// </summary>
    public void EnableSkip()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        bool skip_f = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "enable_flg":
                        if (Singleton<AdventureController>.Instance.GetInt() == 0)
                        {
                            skip_f = false;
                        }
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        if (Singleton<AdventureController>.Instance.ctrlButton.SkipButton != null)
        {
            Singleton<AdventureController>.Instance.ctrlButton.SkipButton.interactable = skip_f;
        }
    }

    /// <summary>
    /// Sets whether the fast-forward button can be pressed, with the same enable_flg rule as
    /// EnableSkip.
    /// </summary>
    public void EnableFastForward()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        bool forward_f = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "enable_flg":
                        if (Singleton<AdventureController>.Instance.GetInt() == 0)
                        {
                            forward_f = false;
                        }
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // Disabling also ends a fast forward already under way and sets Time.timeScale back to 1,
        // so the scenario goes on at normal speed.
        if (!forward_f)
        {
            Singleton<AdventureController>.Instance.ctrlData.isFastForward = false;
            Time.timeScale = 1;
        }
        Singleton<AdventureController>.Instance.ctrlButton.FastForwardButton.interactable = forward_f;
    }

    /// <summary>
    /// Shows the user-name popup and yields until it is destroyed, keeping isUserName raised
    /// meanwhile. Fast forward is ended first and Time.timeScale set to 1, so the popup runs at
    /// normal speed. Parameters are not read.
    /// </summary>
    public IEnumerator UserNamePopup()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        isUserName = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                        	break;
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        Singleton<AdventureController>.Instance.ctrlData.isFastForward = false;
        Time.timeScale = 1;
        GameObject popup = Instantiate(Singleton<AdventureManager>.Instance.ctrlOnlyObject.UserNamePopupPre);
        popup.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.UICanvas.transform);
        // The popup prefab must have a child named Image with a SpriteRenderer.
        SpriteRenderer sr = popup.transform.FindChild("Image").GetComponent<SpriteRenderer>();
        // LiberaObject[0] must be a Texture2D; the sprite covers the whole texture, pivots at its
        // center and uses 1 pixel per unit.
        Rect rect = new Rect(0f, 0f, ((Texture2D)Singleton<AdventureController>.Instance.ctrlData.LiberaObject[0]).width, ((Texture2D)Singleton<AdventureController>.Instance.ctrlData.LiberaObject[0]).height);
        sr.sprite = Sprite.Create((Texture2D)Singleton<AdventureController>.Instance.ctrlData.LiberaObject[0], rect, new Vector2(0.5f, 0.5f), 1f);
        // A new Material is made from UserNameMat, so setting the textures below does not change
        // the shared material. _MainTex gets LiberaObject[0] and _AlphaTex gets LiberaObject[1].
        sr.material = new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.UserNameMat);
        sr.material.SetTexture("_MainTex", (Texture2D)Singleton<AdventureController>.Instance.ctrlData.LiberaObject[0]);
        sr.material.SetTexture("_AlphaTex", (Texture2D)Singleton<AdventureController>.Instance.ctrlData.LiberaObject[1]);
        // InitRectTransform is called with a scale of one after the popup is placed under
        // UICanvas.
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
        //userNameが入力されるまで
        //待つ
        while (popup != null)
        {
            yield return 0;
        }
        isUserName = false;
    }

    /// <summary>
    /// Fades a colored cover over the background from a start color to an end color over time. An
    /// id already in CoverBgDic reuses that cover and starts from its current color; otherwise a
    /// new cover is made at z_pos. is_del=1 is passed to the fade. With wait=1 the method yields
    /// until isCoverBg is cleared.
    /// </summary>
    public IEnumerator CoverBgColor()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        int id = 0;
        // Start and end channels are whole numbers meant to be 0 to 255 and are cast to bytes.
        // Both colors default to opaque black.
        int start_r = 0;
        int start_g = 0;
        int start_b = 0;
        int start_a = 255;
        int end_r = 0;
        int end_g = 0;
        int end_b = 0;
        int end_a = 255;
        bool is_del = false;
        float z_pos = 0;
        float time = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "start_r":
                        start_r = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "start_g":
                        start_g = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "start_b":
                        start_b = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "start_a":
                        start_a = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "end_r":
                        end_r = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "end_g":
                        end_g = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "end_b":
                        end_b = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "end_a":
                        end_a = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "wait":
                        if (Singleton<AdventureController>.Instance.GetInt() == 1)
                        {
                            isCoverBg = true;
                        }
                        break;
                    case "is_del":
                        if (Singleton<AdventureController>.Instance.GetInt() == 1)
                        {
                            is_del = true;
                        }
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "z_pos":
                        z_pos = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        // The z_pos value is used only when a new cover is made; a reused cover keeps its own
        // position.
        GameObject obj = Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.ContainsKey(id) ? Singleton<AdventureController>.Instance.ctrlData.CoverBgDic[id] : Singleton<AdventureController>.Instance.ctrlInstance.InstanceCoverBgColor(z_pos);
        Color32 start = new Color32((byte)start_r, (byte)start_g, (byte)start_b, (byte)start_a);
        Color32 end = new Color32((byte)end_r, (byte)end_g, (byte)end_b, (byte)end_a);
        // For a reused cover the start_* parameters are ignored, so the fade goes on from whatever
        // color the cover shows now.
        if (Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.ContainsKey(id))
        {
            Color c = obj.GetComponent<SpriteRenderer>().color;
            start = (Color32)c;
        }
        // The current isCoverBg value and is_del are passed on to the cover's fade.
        obj.GetComponent<AdventureCoverBg>().FadeCoverBg(start, end, time, isCoverBg, is_del);
        // A new cover is recorded only when it is not marked for deletion. A reused cover stays in
        // CoverBgDic even when is_del=1.
        if (!is_del && !Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.ContainsKey(id))
        {
            Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.Add(id, obj);
        }
        while (isCoverBg)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Shows or hides the skip button object itself, while EnableSkip only changes whether it can
    /// be pressed. Only active_flg=0 hides it, and nothing happens when no skip button is set.
    /// </summary>
    public void ActiveSkipButton()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        bool is_active = true;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                //TEXTの終わり
                break;
            }
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
                switch (param)
                {
                    case "active_flg":
                        if (Singleton<AdventureController>.Instance.GetInt() == 0)
                        {
                            is_active = false;
                        }
                        break;
                }
            }
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
        if (Singleton<AdventureController>.Instance.ctrlButton.SkipButton != null)
        {
            Singleton<AdventureController>.Instance.ctrlButton.SkipButton.gameObject.SetActive(is_active);
        }  
    }
    /// <summary>
    /// Shakes the dynamic camera. A power or time of 0 becomes 1, and power is then scaled by
    /// shakePowerFactor, so power 2 and time 10 hold a strength of 0.6 for 10 Waits.Wait steps. Any
    /// running camera shake and any scene-layer shake are stopped first.
    /// </summary>
    public void Shake(float power, int time)
    {
        if (power == 0)
            power = 1;
        if (time == 0)
            time = 1;
        if (shakeCoroutine != null)
            StopCoroutine(shakeCoroutine);
        // Ends a running CtrlShake and puts the scene layers back at rest before the camera starts
        // to move.
        StopSceneShake();
        power *= shakePowerFactor;
        shakeCoroutine = ShakeCoroutine(power, time);
        StartCoroutine(shakeCoroutine);
        // Starting by name restarts ShakeCamera. A stopped run does not remove its own offset, but
        // cameraShakeOffset is kept, so the new run takes it off on its first step.
        StopCoroutine("ShakeCamera");
        StartCoroutine("ShakeCamera");
    }

    /// <summary>
    /// Handle of the running ShakeCoroutine, or null if none has started yet.
    /// </summary>
    private IEnumerator shakeCoroutine;
    /// <summary>
    /// Camera shake strength. ShakeCoroutine writes it each step and ShakeCamera reads it and
    /// lowers it.
    /// </summary>
    private float shakePower;
    /// <summary>
    /// Offset the camera carries from the last ShakeCamera step; zero when the camera is at rest.
    /// </summary>
    private Vector2 cameraShakeOffset;

    /// <summary>
    /// Holds shakePower at power for time Waits.Wait steps and then sets it to 0. Resetting it each
    /// step undoes the decay in ShakeCamera, so the strength stays near power until this coroutine
    /// ends.
    /// </summary>
    private IEnumerator ShakeCoroutine(float power, int time)
    {
        for (int i = 0; i < time; i++)
        {
            shakePower = power;
            yield return Waits.Wait;
        }

        shakePower = 0f;
    }

    /// <summary>
    /// Each fixed update it moves the camera to a random point inside a circle of radius shakePower
    /// around where it started, then lowers shakePower. It stops once shakePower is 0 or less,
    /// whether decay or ShakeCoroutine brought it there.
    /// </summary>
    private IEnumerator ShakeCamera()
    {
        var myTransform = Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.gameObject.transform;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (0 < shakePower)
        {
            Vector2 xy = Random.insideUnitCircle * shakePower;
            Vector3 position = myTransform.position;
            position.x += xy.x - cameraShakeOffset.x;
            position.y += xy.y - cameraShakeOffset.y;
            // The previous offset is taken off before the new one is added, so the camera shakes
            // around where it started.
            cameraShakeOffset = xy;
            myTransform.position = position;
            // Inside a fixed-update wait Time.deltaTime is the fixed time step, so the decay per
            // pass follows physics steps, not rendered frames.
            shakePower -= Time.deltaTime * decreaseFactor;

            yield return wait;
        }
        // Takes off the last offset and resets it, so the camera ends where it was before the
        // shake.
        Vector3 rest = myTransform.position;
        rest.x -= cameraShakeOffset.x;
        rest.y -= cameraShakeOffset.y;
        myTransform.position = rest;
        cameraShakeOffset = Vector2.zero;
    }
}
