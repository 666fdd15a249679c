using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Adventure;

/// <summary>
/// アドベンチャー用コントローラクラス 会話処理
/// </summary>
public class AdventureConversationController : MonoBehaviourCustom
{
    /// <summary> テキスト生成中か </summary>
	public bool isConversation = false;

    /// <summary> スキップスクリーンのアルファ制御中か </summary>
    public bool isSkipAlpha = false;

    /// <summary> 改行制御中か </summary>
    private bool isNewLine = false;

    /// <summary> 次の行の最初の文字か </summary>
    private bool isNewWord = false;

    /// <summary> フォント最大サイズ切り替えを使用したかどうか </summary>
    private bool isFontMax = false;

    /// <summary> 文章表示位置設定補助 </summary>
    private bool isInitLine = false;

    /// <summary> ルビを表示する文字数 </summary>
    private int rubyLen = 0;

    /// <summary>
    /// Added to the measured text width (MaxWidthSize) to give every balloon frame its width, so a
    /// block measured at 280 units gets a 480-wide frame in both St and StWindowOnly.
    /// </summary>
    private float windoWidth = 200;
    /// <summary>
    /// Base added to MaxHeightSize for the frame height; St adds 20 more for pattern 1, and
    /// StWindowOnly subtracts 40 for every type except 1.
    /// </summary>
    private float windoHeight = 115;
    /// <summary>
    /// Horizontal inset of the speaker's name plate, measured from the mask's left edge when
    /// currentDir is 1 and back from its right edge when currentDir is -1.
    /// </summary>
    private float namePlateX = 35;
    /// <summary>
    /// Lift of the name plate above the mask's anchored y; St leaves it out for pattern 1.
    /// </summary>
    private float namePlateY = 10;
    /// <summary>
    /// Extra vertical gap between lines: CreateWord adds it to every line drop, and the frame and
    /// text-area heights add (MaxRow - 1) times it, for example 10 for three rows.
    /// </summary>
    private float newLinePosY = 5;
    /// <summary>
    /// Start position of a window-only balloon's glyph container, computed by StWindowOnly and
    /// applied by DeleteConversation whenever isStWindowOnly is set; it must be computed before
    /// DeleteConversation runs for such a window.
    /// </summary>
    private Vector3 conversationPos = new Vector3();

    /// <summary>
    /// Reading text stored by Ruby and handed to the next glyph's ruby coroutine; the field keeps
    /// its value between commands, so a ruby command without a text key reuses the previous
    /// reading.
    /// </summary>
    private string rubyText = string.Empty;

    /// <summary>
    /// 立ち絵ウィンドウの生成処理
    /// </summary>
	public void St()
    {
        // Steps the cursor back one before scanning. The scan reads a key only after it meets a
        // ',' and stops on ']', so after the loop the cursor rests on the command's closing
        // bracket, or at the end of the text if there is none.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // スタンディング情報取得
        int index = 0;
        // Defaults used when keys are absent: character id 0, balloon pattern 0 and no flip; the
        // name plate is shown unless name_plate=0 is given.
        int pattern = 0;
        int flip = 0;
        bool isNamePlate = true;

        // コマンドされたスタンディングの情報を取得する
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            // The closing ']' ends the parameter list; parameters follow the tag name as
            // ",key=value" pairs.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else
            {
                // A ',' opens a key: characters are collected into name up to the '=', and the
                // value is then read through the controller's GetInt.
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
                {
                    string name = string.Empty;
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                    while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                    {
                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        {
                            break;
                        }
                        else
                        {
                            name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                        }
                    }

                    // Unknown keys reach default and are ignored. Value characters that the Get
                    // helpers leave behind are passed over by the outer loop, which reacts only to
                    // ',' and ']'.
                    switch (name)
                    {
						// 【ネームプレート】コマンドの場合
						case "name_plate":
							// Only the value 0 hides the plate; any other value, or no name_plate
							// key at all, keeps it.
							int checkname = Singleton<AdventureController>.Instance.GetInt();

							if (checkname == 0)
							{
								isNamePlate = false;
							}

							break;

						// 【id】コマンドの場合
						case "id":
                            // The id selects the speaking character: it indexes SetChara for the
                            // position, SaveChara for name, dir and material, and becomes the
                            // ST_Dic key of the new balloon.
                            index = Singleton<AdventureController>.Instance.GetInt();
                            break;
						// 【type】コマンドの場合
						case "type":
                            pattern = Singleton<AdventureController>.Instance.GetInt();
                            break;
						// 【反転】コマンドの場合
						case "flip":
                            // With flip 0 the unmirrored placement goes to dir 0; with any other
                            // flip it goes to dir 1. Every other combination gets the mirrored
                            // placement.
                            flip = Singleton<AdventureController>.Instance.GetInt();
                            break;
						// コマンドが該当しなかった場合
						default:
                            break;
                    }
                }
            }

            // Advances past the character just examined; after a key this walks on through the
            // value text until the next ',' or ']'.
            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // アドベンチャーシナリオのスタンディング格納フラグを無くす
        Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly = false;
        // Marks the next glyph as the first of the window, so CreateWord adds the ruby offset
        // RubyVarPos to its x exactly once.
        isNewWord = true;

		// Only one balloon exists at a time: every balloon recorded in ST_Dic, whether it came
		// from St or StWindowOnly, is destroyed and the dictionary emptied before the new balloon
		// is added under this id.
		foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.ST_Dic)
		{
			Destroy(loop.Value);
		}

		Singleton<AdventureController>.Instance.ctrlData.ST_Dic.Clear();

        GameObject copy_obj = null;

		// Patterns 0, 1 and 2 pick the three balloon prefabs; the mask, text and name-plate layout
		// further down branches on the same numbers.
		if (pattern == 0)
		{
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon01Pre;
		}
		else if (pattern == 1)
		{
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon02Pre;
		}
        else if(pattern == 2)
        {
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon03Pre;
        }

        GameObject go = Instantiate(copy_obj);
        go.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.ConversationContent.transform);
        // As first sibling under ConversationContent the balloon is drawn before, and so beneath,
        // every other child there, because Unity UI renders siblings in order.
        go.transform.SetAsFirstSibling();

        RectTransform goRec = go.GetComponent<RectTransform>();
        // The balloon is placed relative to the speaking character's local x, so SetChara must
        // hold an object for this id.
        Vector3 pos = Singleton<AdventureController>.Instance.ctrlData.SetChara[index].transform.localPosition;
        RectTransform window = go.transform.GetChild(0).GetComponent<RectTransform>();

        // Measures the text after this command, up to the next window command, into MaxWidthSize,
        // MaxHeightSize, MaxRow and RubyVarPos; it must run before any of the sizes below are
        // computed.
        SetWordCount();

        // The plate is created only when wanted. nameObj and nameObjrect stay null otherwise,
        // which is why the plate code at the end returns first when isNamePlate is false.
        GameObject nameObj = isNamePlate ? Instantiate(Singleton<AdventureController>.Instance.ctrlObj.CharaNamePre) : null;
		RectTransform nameObjrect = isNamePlate ? nameObj.GetComponent<RectTransform>() : null;

		if (nameObj != null)
		{
			nameObj.transform.GetChild(0).GetComponent<Text>().text = Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].name;
		}

        // The plate needs 24 units per name character plus 40, and never less than 200: a
        // 3-character name gives 112, which is raised to 200, and a 10-character name gives 280.
        // The width is computed even when no plate is shown.
        int x_size = 24 * Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].name.Length + 40;
        x_size = x_size < 200 ? 200 : x_size;

        // Raises the measured text width when the plate is wider, so the frame (MaxWidthSize +
        // 200) always covers the name: text measured at 150 with a 280 plate gives a frame 480
        // wide.
        if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < x_size)
        {
            Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = x_size;
        }

        // Pattern 1 frames get 20 more height: 135 instead of 115 is added to MaxHeightSize.
        float bottom = pattern != 1 ? windoHeight : windoHeight + 20;

        // The unmirrored case puts the balloon at the character's x plus defaultWindowX with
        // normal scale and sets currentDir 1. The mirrored case puts it at x minus defaultWindowX
        // with x and z scale -1 and sets currentDir -1. DeleteConversation later multiplies the
        // container's x by currentDir, and the name-plate code reads it to pick its edge.
        if (flip == 0)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].dir == 0)
            {
                goRec.localPosition = new Vector3(pos.x + Singleton<AdventureController>.Instance.ctrlData.defaultWindowX, Singleton<AdventureController>.Instance.ctrlData.defaultWindowY, 0f);
                goRec.localScale = Vector3.one;
                // Frame size is MaxWidthSize + 200 by MaxHeightSize + bottom; a block measured at
                // 280 by 64 gives a pattern-0 frame of 480 by 179.
                window.sizeDelta = new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + bottom);

                Singleton<AdventureController>.Instance.ctrlData.currentDir = 1;
            }
            else
            {
                goRec.localPosition = new Vector3(pos.x - Singleton<AdventureController>.Instance.ctrlData.defaultWindowX, Singleton<AdventureController>.Instance.ctrlData.defaultWindowY, 0f);
                goRec.localScale = new Vector3(-1f, 1f, -1f);
                window.sizeDelta = new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + bottom);

                Singleton<AdventureController>.Instance.ctrlData.currentDir = -1;
            }
        }
        else
        {
            if (Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].dir == 1)
            {
                goRec.localPosition = new Vector3(pos.x + Singleton<AdventureController>.Instance.ctrlData.defaultWindowX, Singleton<AdventureController>.Instance.ctrlData.defaultWindowY, 0f);
                goRec.localScale = Vector3.one;
                window.sizeDelta = new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + bottom);

                Singleton<AdventureController>.Instance.ctrlData.currentDir = 1;
            }
            else
            {
                goRec.localPosition = new Vector3(pos.x - Singleton<AdventureController>.Instance.ctrlData.defaultWindowX, Singleton<AdventureController>.Instance.ctrlData.defaultWindowY, 0f);
                goRec.localScale = new Vector3(-1f, 1f, -1f);
                window.sizeDelta = new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + bottom);

                Singleton<AdventureController>.Instance.ctrlData.currentDir = -1;
            }
        }

        // 下部分の枠
        window.localPosition = new Vector3(-250f, 100f, 0f);

        // Recording the balloon lets IsDisUp tell whether an upcoming st command targets the same
        // id, and lets the next window command destroy it.
        Singleton<AdventureController>.Instance.ctrlData.ST_Dic.Add(index, go);
        // CurrentWindow is the balloon root that pattern-2 text and name plates are moved to, and
        // that the skip teardowns destroy.
        Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow = go;

        // The previous glyph container is destroyed before a new one is created inside this
        // balloon, so glyphs never outlive their window.
        if (Singleton<AdventureController>.Instance.ctrlObj.Conversation != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.Conversation);
            Singleton<AdventureController>.Instance.ctrlObj.Conversation = null;
        }

        Transform mask = go.transform.GetChild(0);
        RectTransform maskRec = window;

        // For patterns 1 and 2 the frame's first child acts as the mask. It takes over the frame's
        // position, scale, size and pivot, and the frame itself moves to its parent's origin.
        if (pattern == 1 || pattern == 2)
        {
            mask = mask.GetChild(0);
            maskRec = mask.GetComponent<RectTransform>();
            maskRec.localPosition = window.localPosition;
            maskRec.localScale = window.localScale;
            maskRec.sizeDelta = window.sizeDelta;
            maskRec.pivot = window.pivot;
            window.localPosition = Vector3.zero;
        }

        // The text area is the balloon root's second child for pattern 0, and the frame's second
        // child for patterns 1 and 2, because mask.parent is the frame.
        Transform text = pattern == 0 ? go.transform.GetChild(1) : mask.parent.GetChild(1);

        RectTransform textRec = text.GetComponent<RectTransform>();
        RectTransform matRec = mask.GetComponent<RectTransform>();

        // The text area sits 20 below the mask's position, 33 for pattern 1, and starts 50 (68 for
        // pattern 1) shorter than the mask.
        int textOffsetY = pattern != 1 ? 20 : 33;

        textRec.sizeDelta = pattern != 1 ? new Vector2(matRec.sizeDelta.x, matRec.sizeDelta.y - 50) : new Vector2(matRec.sizeDelta.x, matRec.sizeDelta.y - 68);
        // Grows the text area by the height that MaxRow lines of FontSize do not account for, plus
        // the line gaps. MaxHeightSize 120 with 3 rows at FontSize 32 adds (120 - 96) + 2 * 5 =
        // 34.
        textRec.sizeDelta = new Vector2(textRec.sizeDelta.x, textRec.sizeDelta.y + (Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize - Singleton<AdventureController>.Instance.ctrlData.MaxRow * Singleton<AdventureController>.Instance.ctrlData.FontSize) + (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * newLinePosY);
        textRec.localPosition = new Vector3(matRec.localPosition.x, matRec.localPosition.y - textOffsetY, matRec.localPosition.z);
        textRec.localScale = matRec.localScale;
        textRec.pivot = matRec.pivot;

        // For pattern 2 the text area is moved out of the frame to the balloon root as its last
        // child, so it draws after the frame and mask; SetParent keeps the world position by
        // default.
        if (pattern == 2)
        {
            text.SetParent(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow.transform);
            text.SetAsLastSibling();
        }

		// InstanceConversation creates the glyph container under the text area; every later
		// CreateWord in Conversation parents its glyphs to it through ctrlObj.Conversation.
		GameObject conversation = Singleton<AdventureController>.Instance.ctrlInstance.InstanceConversation(text);
		RectTransform rt = conversation.GetComponent<RectTransform>();
		// Copies the root's scale onto the container. Under a mirrored root (x scale -1), the
		// container's own -1 cancels it along the chain, provided the frames in between keep a
		// positive x scale, so glyphs are not drawn reversed.
		rt.localScale = goRec.localScale;
        Singleton<AdventureController>.Instance.ctrlObj.Conversation = conversation;

        // Clears any glyphs and moves the new container to its start position; that uses
        // currentDir set above and the Max values from SetWordCount.
        DeleteConversation();

        // アドベンチャーシナリオキャラクター達ののアクティブ管理
        if (!Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].isActive)
        {
            // A speaker that was not yet active is activated: its material colour becomes
            // Color32(128,128,128) and every Image under its feeling effect becomes full white.
            Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].isActive = true;
            Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].mat.SetColor("_Color", new Color32(128, 128, 128, 255));

            if (Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.ContainsKey(index))
            {
                // GetComponentsInChildren also returns the effect object's own Transform;
                // transforms without an Image are skipped.
                Transform[] tm = Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect[index].GetComponentsInChildren<Transform>();

                foreach (Transform tran in tm)
                {
                    Image image = tran.GetComponent<Image>();

                    if (image == null)
                    {
                        continue;
                    }

                    image.color = new Color32(255, 255, 255, 255);
                }
            }
        }

        // Every other placed character that is currently active is deactivated. Its material gets
        // the darker Color32(64,64,64) when it has a material, and its feeling-effect images get
        // 128 grey. Characters that are already inactive are not re-tinted.
        foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetChara)
        {
            if (index == loop.Key)
            {
                continue;
            }

            // SaveChara is indexed with SetChara's keys, so it must hold an entry for each of
            // them.
            if (Singleton<AdventureController>.Instance.ctrlData.SaveChara[loop.Key].isActive)
            {
                Singleton<AdventureController>.Instance.ctrlData.SaveChara[loop.Key].isActive = false;

                if (Singleton<AdventureController>.Instance.ctrlData.SaveChara[loop.Key].mat != null)
                {
                    Singleton<AdventureController>.Instance.ctrlData.SaveChara[loop.Key].mat.SetColor("_Color", new Color32(64, 64, 64, 255));
                }

                if (Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.ContainsKey(loop.Key))
                {
                    Transform[] tm = Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect[loop.Key].GetComponentsInChildren<Transform>();

                    foreach (Transform tran in tm)
                    {
                        Image image = tran.GetComponent<Image>();

                        if (image == null)
                        {
                            continue;
                        }

                        image.color = new Color32(128, 128, 128, 255);
                    }
                }
            }
        }

        // The speaker ends up active whether or not it was active before this command.
        Singleton<AdventureController>.Instance.ctrlData.SaveChara[index].isActive = true;

        // Without a plate the method ends here; everything below uses nameObj and nameObjrect.
        if (!isNamePlate)
        {
            return;
        }

        // アドベンチャーシナリオ発言者の名前欄の処理
        if (pattern == 0)
        {
            // The plate joins the balloon root for pattern 0, or the frame for patterns 1 and 2.
            // As last sibling it draws above the text area already there.
            nameObj.transform.SetParent(go.transform);
        }
        else
        {
            nameObj.transform.SetParent(mask.transform.parent);
        }

        nameObj.transform.SetAsLastSibling();

        // With currentDir 1 the plate's x is the mask's anchored x plus 35. With -1 it is the
        // mask's x plus its width minus 35; a 480-wide mask at x 0 puts it at 445.
        if (pattern != 1)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.currentDir == 1)
            {
                nameObjrect.anchoredPosition = new Vector2(maskRec.anchoredPosition.x + namePlateX, maskRec.anchoredPosition.y + namePlateY);
            }
            else
            {
                nameObjrect.anchoredPosition = new Vector2(maskRec.anchoredPosition.x + maskRec.sizeDelta.x - namePlateX, maskRec.anchoredPosition.y + namePlateY);
            }
        }
        else
        {
            // Pattern 1 keeps the mask's own y, without the 10-unit lift used for the other
            // patterns.
            if (Singleton<AdventureController>.Instance.ctrlData.currentDir == 1)
            {
                nameObjrect.anchoredPosition = new Vector2(maskRec.anchoredPosition.x + namePlateX, maskRec.anchoredPosition.y);
            }
            else
            {
                nameObjrect.anchoredPosition = new Vector2(maskRec.anchoredPosition.x + maskRec.sizeDelta.x - namePlateX, maskRec.anchoredPosition.y);
            }
        }

        // Zeroes z after the anchored move and copies the root's scale, the same cancellation used
        // for the glyph container, so a mirrored balloon does not reverse the name text.
        nameObjrect.localPosition = new Vector3(nameObjrect.localPosition.x, nameObjrect.localPosition.y, 0f);
		nameObjrect.localScale = goRec.localScale;

        // Pattern 2 moves the plate to the balloon root only after positioning it, keeping its
        // world position, as with the text area.
        if (pattern == 2)
        {
            nameObj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow.transform);
        }
	}

    /// <summary>
    /// 会話処理
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator Conversation()
    {
        // タップ待ちを解除する
        Singleton<AdventureController>.Instance.ctrlData.isTap = false;

        // 会話処理が終了したか
        Singleton<AdventureController>.Instance.ctrlData.isConversation = true;

        // 早送り中のカウントを初期化する
        Singleton<AdventureController>.Instance.ctrlData.FastForwardCharaCount = 0;

        // Runs until the text ends, a skip or scenario end is flagged, or a tap-wait command ends
        // this pass. Each iteration handles the character under the cursor, and the increment at
        // the bottom moves on.
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            // スキップ、もしくは終了のフラグが立ったら
            if (Singleton<AdventureController>.Instance.ctrlData.isSkip || Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd)
            {
                // 文章解析を終了する
                break;
            }

            // 現在の文章位置が改行コードだった場合
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\n' ||
                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\r')
            {
                // 処理を行わず読み飛ばす
            }
            // デバッグコメントだった場合
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '/' &&
                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 1] == '/')
            {
                // Skips both slashes, collects the rest of the line and passes it to DebugLog when
                // a line break is reached. The cursor stays on that break, which the bottom
                // increment then passes. A comment on the last line without a trailing break ends
                // the loop without being logged.
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 2;

                string debug = string.Empty;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\n' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\r')
                    {
                        Singleton<AdventureController>.Instance.DebugLog(debug);
                        break;
                    }

                    debug += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
            }
            // 文字だった場合
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '[')
            {
                // Each printable character becomes one glyph, parented to the balloon's glyph
                // container.
                CreateWord(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut], Singleton<AdventureController>.Instance.ctrlObj.Conversation.transform);

                // isCut removes all pacing, so once a cut is flagged the rest of the text appears
                // without waits.
                if (!Singleton<AdventureController>.Instance.ctrlData.isCut)
                {
                    // In fast forward, FastForwardChara characters go by without delay for each
                    // one that waits. With FastForwardChara 3 the count goes 1, 2, 3 on the first
                    // three characters; the fourth fails the test, resets the count to 0 and
                    // waits, so every fourth character waits.
                    if (Singleton<AdventureController>.Instance.ctrlData.isFastForward &&
                        Singleton<AdventureController>.Instance.ctrlData.FastForwardChara > Singleton<AdventureController>.Instance.ctrlData.FastForwardCharaCount)
                    {
                        ++Singleton<AdventureController>.Instance.ctrlData.FastForwardCharaCount;
                    }
                    else
                    {
                        Singleton<AdventureController>.Instance.ctrlData.FastForwardCharaCount = 0;

                        // Normal pace is ScenrioSpeed seconds per character, the value set by
                        // StSpeed.
                        yield return new WaitForSeconds(Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed);
                    }
                }
            }
            // コマンドだった場合
            else
            {
                // [から始まるコマンドのセットアップ
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                // Collects the command name up to the first ',' or ']'; the parameters are left in
                // the text for the handler to parse from the cursor.
                string tag = string.Empty;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
                    {
                        // 文章送りのタグを参照する
                        StartCoroutine(Singleton<AdventureController>.Instance.ReadText(tag));
                        // StartCoroutine runs ReadText up to its first yield before returning, so
                        // a handler that does not yield has already moved the cursor when this
                        // step back happens. The step back cancels the increment at the bottom of
                        // the loop.
                        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                        // WaitTime, WaitFrame, NextLine and ConWaitTime raise isWait or isConWait
                        // before their first yield, so the flag is already set when checked here.
                        // The text stays paused until they clear it.
                        while (Singleton<AdventureController>.Instance.ctrlData.isWait || Singleton<AdventureController>.Instance.ctrlData.isConWait)
                        {
                            yield return 0;
                        }

                        // If no ',' or ']' ever follows, the inner loop runs to the end of the
                        // text and no handler is called.
                        break;
                    }
                    else
                    {
                        tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                // WaitTap sets isTap. The cursor steps past the command and this pass ends, with
                // isConversation cleared for the caller.
                if (Singleton<AdventureController>.Instance.ctrlData.isTap)
                {
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                    // 早送り
                    if (Singleton<AdventureController>.Instance.ctrlData.isFastForward)
                    {
						// In fast forward the tap is answered here: an adventure collider is
						// created, five single-frame yields pass, then the collider and tap cursor
						// are destroyed and isTap is cleared. The pass still ends afterwards.
						Singleton<AdventureController>.Instance.ctrlInstance.InstanceAdvCollider();
                        yield return 0;
						yield return 0;
						yield return 0;
						yield return 0;
						yield return 0;
						Singleton<AdventureController>.Instance.ctrlInstance.DestroyAdvCollider();
						Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();
                        Singleton<AdventureController>.Instance.ctrlData.isTap = false;
                    }

                    break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Reached on every way out of the loop, including skip and scenario end.
        Singleton<AdventureController>.Instance.ctrlData.isConversation = false;
    }

    /// <summary>
    /// 文字送り速度設定コマンド
    /// </summary>
    public void StSpeed()
    {
        // Same parameter scan as St; the only key read is spd.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        // Divisor for defaultSpd; with no spd key the speed returns to defaultSpd.
        float defaultSpecSpeed = 1f;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "spd":
                        defaultSpecSpeed = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Seconds per character are defaultSpd divided by spd. With defaultSpd 0.05, spd=2 gives
        // 0.025 and spd=0.5 gives 0.1, so larger values print faster.
        Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed = Singleton<AdventureController>.Instance.ctrlData.defaultSpd / defaultSpecSpeed;
    }

    /// <summary>
    /// 改行処理
    /// </summary>
    public void NewLine()
    {
        // 文章の終端に移動させる
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            // Passes over any parameters up to the closing ']'; none of them are read.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // 文字の配置位置をデフォルトに戻す
        Singleton<AdventureController>.Instance.ctrlData.currentPosX = Singleton<AdventureController>.Instance.ctrlData.defaultPosX;
        // Resets PrevFontSize to the default, so unless FontSize is also at its default, the first
        // glyph of the new line goes through SetWordPos to re-centre the pen.
        Singleton<AdventureController>.Instance.ctrlData.PrevFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;
        // Adds the finished line's tallest font size to AllFontSize, the distance NextLine scrolls
        // by. A line that had no FontMaxSize command contributes defaultFontSize, because
        // CurrentMaxFontSize is reset to it below.
        Singleton<AdventureController>.Instance.ctrlData.AllFontSize += Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize;
        Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

        // 改行処理フラグを立てる
        isNewLine = true;
        // isNewLine makes the next CreateWord lower currentPosY by a line; isNewWord makes it add
        // RubyVarPos to the line's first glyph.
        isNewWord = true;
    }

    /// <summary>
    /// 改行行う場合上にずらしていく処理
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator NextLine()
    {
        // Raised before any yield, so the Conversation loop that started this coroutine waits
        // until the page change has finished.
        Singleton<AdventureController>.Instance.ctrlData.isWait = true;

        // Defaults: no fade, a 200 ms fade time if fading is chosen, and scrolling allowed.
        int fadeout = 0;

        float time = 200f;

        bool isNext = true;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                // コマンドが該当したら処理を実行
                switch (param)
                {
                    // A nonzero fadeout fades the whole container through WaitNewLine instead of
                    // scrolling it.
                    case "fadeout":
                        fadeout = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "time":
                        // Fade duration in milliseconds; WaitNewLine converts it to a per-step
                        // alpha.
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;

                    // 選択肢の場合はテキスト送りを行わない
                    case "next":

                        // Only next=0 turns off the scroll and fade; the glyphs are still deleted
                        // at the end.
                        int next = Singleton<AdventureController>.Instance.GetInt();

                        if (next == 0)
                        {
                            isNext = false;
                        }

                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Every voice source in SetVoice is destroyed and the dictionary emptied, so no voice
        // object from this page remains.
        if (Singleton<AdventureController>.Instance.ctrlData.SetVoice.Count != 0)
        {
            foreach (KeyValuePair<string, CriAtomSource> voice in Singleton<AdventureController>.Instance.ctrlData.SetVoice)
            {
                Destroy(voice.Value.gameObject);
            }

            Singleton<AdventureController>.Instance.ctrlData.SetVoice.Clear();
        }

        // A centred block (isStWindow, set by CenterSt) ends differently: an optional fade, then
        // its container is destroyed outright and the method returns without scrolling.
        if (Singleton<AdventureController>.Instance.ctrlData.isStWindow)
        {
            if (fadeout != 0)
            {
                // WaitNewLine clears isWait when its fade ends, which releases this loop.
                StartCoroutine(WaitNewLine(time));

                while (Singleton<AdventureController>.Instance.ctrlData.isWait)
                {
                    yield return 0;
                }
            }
            else
            {
                // Without a fade, isWait is released at once.
                Singleton<AdventureController>.Instance.ctrlData.isWait = false;
            }

            Singleton<AdventureController>.Instance.ctrlData.currentPosX = Singleton<AdventureController>.Instance.ctrlData.defaultPosX;
            Singleton<AdventureController>.Instance.ctrlData.currentPosY = Singleton<AdventureController>.Instance.ctrlData.defaultPosY;
            Singleton<AdventureController>.Instance.ctrlData.AllFontSize = 0;
            Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

            // DeleteConversation works on the balloon container; the centred container is
            // destroyed on its own below.
            DeleteConversation();
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.StConversation);
            Singleton<AdventureController>.Instance.ctrlObj.StConversation = null;

            // Cleared so that later CreateWord calls stop applying the centred x and arrange
            // rules.
            Singleton<AdventureController>.Instance.ctrlData.isStWindow = false;
            yield break;
        }

        // rt is the balloon's glyph container, the object that scrolls.
        RectTransform rt = Singleton<AdventureController>.Instance.ctrlObj.Conversation.GetComponent<RectTransform>();

        if (fadeout != 0)
        {
            StartCoroutine(WaitNewLine(time));

            while (Singleton<AdventureController>.Instance.ctrlData.isWait)
            {
                yield return 0;
            }
        }
        else if (isNext)
        {
            // IsDisUp returns true when, after the cursor, the first thing other than line breaks,
            // comments and unrelated tags is a printed character, or an st tag whose id is the
            // balloon in ST_Dic. It returns false at a centre or window-only command, or at the
            // end of the text.
            bool isDisUp = IsDisUp();
            // Scroll target: for a St balloon it is the AllFontSize accumulated by NewLine and
            // WaitTap; for a window-only balloon it is the container's current y plus AllFontSize
            // plus 30, measured from where that container started.
            float allFontSize = Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly ? rt.localPosition.y + Singleton<AdventureController>.Instance.ctrlData.AllFontSize + 30 : Singleton<AdventureController>.Instance.ctrlData.AllFontSize;
            // Step per fixed update is AllFontSize / (5 * ScenrioSpeed) / targetFrameRate.
            // AllFontSize 64, ScenrioSpeed 0.05 and 60 fps give 64 / 0.25 / 60, about 4.27, so the
            // text passes 64 in 15 steps.
            float speed = (Singleton<AdventureController>.Instance.ctrlData.AllFontSize / (5f * Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed)) / Application.targetFrameRate;

			// GetComponentInChildren<Transform> returns the container's own Transform, since it
			// checks the object itself first, so the loop below walks the container's direct
			// children, the glyphs.
			Transform children = Singleton<AdventureController>.Instance.ctrlObj.Conversation.transform.GetComponentInChildren<Transform>();

			foreach (Transform child in children)
			{
				AdventureFontAlpha alpha = child.GetComponent<AdventureFontAlpha>();

				if (alpha != null)
				{
					// Each glyph with AdventureFontAlpha starts its fade-out with 7.5 *
					// ScenrioSpeed, so the fade follows the text speed; it starts even when no
					// scroll follows.
					alpha.StartFontFadeOut(7.5f * Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed);
				}
			}

            // Moves the container up until its y passes the target; when IsDisUp returned false it
            // does not move at all.
            while (isDisUp)
            {
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y + speed, rt.localPosition.z);
                                               
                if (rt.localPosition.y > allFontSize)
                {
                    break;
                }

                // Steps are paced by fixed updates, so the speed above is per fixed step, not per
                // rendered frame.
                yield return new WaitForFixedUpdate();
            }
		}

        // 文章の位置を初期位置に戻す
        isNewLine = false;
        // Resets the line flags, pen position and size tracking so that the next glyph starts a
        // fresh page at the default position.
        isNewWord = true;
        // Released only after the scroll, so Conversation resumes once the motion has finished.
        Singleton<AdventureController>.Instance.ctrlData.isWait = false;
        Singleton<AdventureController>.Instance.ctrlData.currentPosX = Singleton<AdventureController>.Instance.ctrlData.defaultPosX;
        Singleton<AdventureController>.Instance.ctrlData.currentPosY = Singleton<AdventureController>.Instance.ctrlData.defaultPosY;
        Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;
        Singleton<AdventureController>.Instance.ctrlData.PrevMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;
        Singleton<AdventureController>.Instance.ctrlData.AllFontSize = 0;
        Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

		// The old glyphs are destroyed only now, after the scroll and fade, and the container
		// moves back to its start position.
		DeleteConversation();
    }

    /// <summary>
    /// タップ待ちコマンド
    /// </summary>
    public void WaitTap()
    {
        // 文章の終端に移動させる
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            // Stops on the command's ']'; no parameters are read.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Counts the current line's height into AllFontSize, as NewLine does, so a following
        // NextLine scrolls far enough.
        Singleton<AdventureController>.Instance.ctrlData.AllFontSize += Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize;
        // isTap makes Conversation end its pass right after this command. The tap cursor is kept
        // in ctrlObj.TapCursol so that the fast-forward path and the skip teardowns can destroy
        // it.
        Singleton<AdventureController>.Instance.ctrlData.isTap = true;
        Singleton<AdventureController>.Instance.ctrlObj.TapCursol = Singleton<AdventureController>.Instance.ctrlInstance.InstanceTapCursol();
    }

    /// <summary>
    /// 文章送りを遅らせるコマンド
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator WaitTime()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

		// Set before the parameter scan and any yield, so the caller's wait loop sees it as soon
		// as StartCoroutine returns.
		Singleton<AdventureController>.Instance.ctrlData.isWait = true;

		// Default wait of 100 ms when no time key is given.
		float time = 100f;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string param = string.Empty;

				++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
				{
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
					{
                        break;
					}
					else
					{
						param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
					}
				}

				// コマンドが該当したら処理を実行
				switch (param)
				{
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
				}
			}

			++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
		}

        // During a cut the wait is skipped and the flag dropped at once, so cut text does not
        // stall.
        if (Singleton<AdventureController>.Instance.ctrlData.isCut)
        {
            Singleton<AdventureController>.Instance.ctrlData.isWait = false;
            yield break;
        }

		// time is given in milliseconds: time=1500 waits 1.5 seconds.
		time /= 1000;

		// timeで指定された秒数待つ
		yield return new WaitForSeconds(time);

        // Releases the Conversation or CenterSt loop that is waiting on isWait.
        Singleton<AdventureController>.Instance.ctrlData.isWait = false;
    }

    /// <summary>
    /// 文章送りをフレーム経過させるコマンド
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator WaitFrame()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // Uses the same isWait flag as WaitTime, so it holds the same loops.
        Singleton<AdventureController>.Instance.ctrlData.isWait = true;

        // Even with no frame key, one wait still happens (see the loop below).
        int frame = 0;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                // コマンドが該当したら処理を実行
                switch (param)
                {
                    case "frame":
                        frame = Singleton<AdventureController>.Instance.GetInt();
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Like WaitTime, a cut skips the wait and drops the flag.
        if (Singleton<AdventureController>.Instance.ctrlData.isCut)
        {
            Singleton<AdventureController>.Instance.ctrlData.isWait = false;
            yield break;
        }

        // The loop runs frame + 1 times because of <=: frame=0 yields Waits.Wait once, and frame=2
        // yields it three times.
        for (int i = 0; i <= frame; i++)
        {
            yield return Waits.Wait;
        }

        // Releases the waiting text loop after the last yield.
        Singleton<AdventureController>.Instance.ctrlData.isWait = false;
    }

    /// <summary>
    /// 会話の待機時間を設定するコマンド
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator ConWaitTime()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // Uses isConWait rather than isWait; Conversation and CenterSt pause while either flag is
        // set.
        Singleton<AdventureController>.Instance.ctrlData.isConWait = true;

        // Default wait of 100 ms when no time key is given.
        float time = 100f;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                // コマンドが該当したら処理を実行
                switch (param)
                {
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Unlike WaitTime and WaitFrame there is no isCut check, so this wait is always served:
        // time=250 waits 0.25 seconds.
        time /= 1000;

        // timeで指定された秒数待つ
        yield return new WaitForSeconds(time);

        // Releases the waiting text loop.
        Singleton<AdventureController>.Instance.ctrlData.isConWait = false;
    }

    /// <summary>
    /// 文字色変更
    /// </summary>
    public void FontColor()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // Channels without a key take these values, not the previous colour: a command giving only
        // r=255 yields (255, 10, 5).
        byte r = 20;
        byte g = 10;
        byte b = 5;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "r":
                        // The value from GetFloat is cast to byte, which drops the fraction: 127.9
                        // becomes 127.
                        r = (byte)Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "g":
                        g = (byte)Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "b":
                        b = (byte)Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Alpha is always 255. CreateWord applies currentFontColor to every glyph created after
        // this, until the command runs again.
        Singleton<AdventureController>.Instance.ctrlData.currentFontColor = new Color32(r, g, b, 255);
    }

    /// <summary>
    /// フォントのサイズ変換
    /// </summary>
    public void FontSize()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // With no size key the size returns to defaultFontSize.
        int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "size":
                        size = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // The old size is stored in PrevFontSize before FontSize changes, so the next CreateWord
        // sees the two differ and lets SetWordPos move the pen by the half-size difference.
        Singleton<AdventureController>.Instance.ctrlData.PrevFontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
        Singleton<AdventureController>.Instance.ctrlData.FontSize = size;
    }
    
    /// <summary>
    /// 一行の格フォントの最大サイズを設定
    /// </summary>
    public void FontMaxSize()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // With no size key the line maximum becomes defaultFontSize.
        int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "size":
                        size = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // CurrentMaxFontSize is the line height that NewLine and WaitTap add to AllFontSize.
        // PrevMaxFontSize and LastMaxFontSize are the previous and current line maxima that
        // CreateWord uses to lower the pen at the next line start.
        Singleton<AdventureController>.Instance.ctrlData.CurrentMaxFontSize = size;
        Singleton<AdventureController>.Instance.ctrlData.PrevMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize;
        Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize = size;

        // Only on the first line (pen still at defaultPosY and no line break pending) is the
        // starting y shifted, so a larger or smaller first line sits centred where a default-size
        // line would.
        if (Singleton<AdventureController>.Instance.ctrlData.currentPosY == Singleton<AdventureController>.Instance.ctrlData.defaultPosY && !Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly)
        {
            if (!isNewLine)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize <= size)
                {
                    // For a size at or above the default: default / 2 - size / 2 + 5. With default
                    // 28 and size 40 that is 14 - 20 + 5 = -1.
                    Singleton<AdventureController>.Instance.ctrlData.currentPosY = (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2f) - (size / 2f) + 5f;
                }
                else
                {
                    // For a smaller size the pen moves up by half the difference: size 20 with
                    // default 28 gives -(10 - 14) = 4.
                    Singleton<AdventureController>.Instance.ctrlData.currentPosY = -((size / 2f) - (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2f));
                }
            }
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.currentPosY == Singleton<AdventureController>.Instance.ctrlData.defaultPosY && Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly && !isNewLine)
        {
            // Window-only balloons use a variant that also takes away a quarter of the size: size
            // 40, default 28 gives 14 - 20 - 10 + 10 = -6.
            if (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize <= size)
            {
                Singleton<AdventureController>.Instance.ctrlData.currentPosY = (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2f) - (size / 2f) - (size / 4f) + 10f;
            }
            else
            {
                // Smaller size in a window-only balloon: size 20, default 28 gives -(10 - 5 - 14)
                // = 9.
                Singleton<AdventureController>.Instance.ctrlData.currentPosY = -((size / 2f) - (size / 4f) - (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2f));
            }
        }

        // Tells the next line-start glyph to drop by half the previous line maximum plus half the
        // new one, instead of a full line height.
        isFontMax = true;
    }

    /// <summary>
    /// 中央に文章を表示するコマンド
    /// </summary>
    /// <returns></returns>
    public IEnumerator CenterSt()
    {
        // Same parameter scan as the other commands; the cursor ends on the command's ']'.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // 文章生成フラグ
        Singleton<AdventureController>.Instance.ctrlData.isConversation = true;

        // Defaults: placed under the screen objects, x and y 0, 100 ms fades, all characters shown
        // without pacing, and free placement.
        int front = 0;
        float x = 0f;
        float y = 0f;
        float fadein = 100f;
        float fadeout = 100f;
        int fadeinOne = 0;
        int arrange = 0;        

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (param)
                {
                    case "front":
                        // front=1 puts the text above all other content under ConversationContent;
                        // any other value inserts it below the lowest SaveScreen object.
                        front = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
                        x = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "y":
                        y = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "fadein":
                        fadein = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "fadeout":
                        fadeout = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "fadein_one":
                        // fadein_one=1 makes characters appear one at a time at ScenrioSpeed.
                        // Otherwise every character is created without waiting, and only each
                        // glyph's own fade-in animates it.
                        fadeinOne = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "arrange":
                        // arrange 0 starts each line at x; 1 starts it half the measured line
                        // width left of 0; 2 starts it the full width left of 0 (see CreateWord).
                        arrange = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // 文章制御のためのフラグをOnに
        isInitLine = true;

        // Milliseconds to seconds: fadein 100 becomes 0.1, handed to each glyph's
        // AdventureFontAlpha.
        fadein /= 1000;
        fadeout /= 1000;

        // Starts from the child count, the end of the list, and takes the lowest sibling index
        // among the SaveScreen objects. With screens at indices 3 and 5 and 8 children, disp ends
        // at 3.
        int disp = Singleton<AdventureController>.Instance.ctrlObj.ConversationContent.transform.childCount;

        foreach (var var in Singleton<AdventureController>.Instance.ctrlData.SaveScreen)
        {
            int _disp = var.Value.transform.GetSiblingIndex();

            if (disp > _disp)
            {
                disp = _disp;
            }
        }

        // Set before any glyph is created. CreateWord applies x and arrange only while this is
        // true, SetWordPos shifts the container only while it is true, and NextLine takes its
        // centred branch.
        Singleton<AdventureController>.Instance.ctrlData.isStWindow = true;

        // The container sits directly under ConversationContent, not inside a balloon.
        GameObject con = Singleton<AdventureController>.Instance.ctrlInstance.InstanceConversation(Singleton<AdventureController>.Instance.ctrlObj.ConversationContent.transform);

        if(front == 1)
        {
            con.transform.SetAsLastSibling();
        }
        else
        {
            // Inserting at disp pushes the lowest screen up one, so the text draws just beneath
            // every SaveScreen object. With no screens, disp equals the old child count, which is
            // the new container's own index, so it stays last.
            con.transform.SetSiblingIndex(disp);
        }

        RectTransform rt = con.GetComponent<RectTransform>();
        // Vertical placement comes from y here; the x parameter is applied per line by CreateWord.
        rt.localPosition = new Vector3(0f, y, 0f);
        rt.localScale = Vector3.one;

        // Any earlier centred block is destroyed and replaced by this one.
        if (Singleton<AdventureController>.Instance.ctrlObj.StConversation != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlObj.StConversation);
            Singleton<AdventureController>.Instance.ctrlObj.StConversation = null;
        }

        Singleton<AdventureController>.Instance.ctrlObj.StConversation = con;

        // Moves past the command's ']' so the loop starts on the first text character; tap and cut
        // state left over from earlier text is cleared.
        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        Singleton<AdventureController>.Instance.ctrlData.isTap = false;
        Singleton<AdventureController>.Instance.ctrlData.isCut = false;

        // The same character loop as Conversation, but writing into StConversation and without the
        // skip and scenario-end check.
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\n' ||
                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\r')
            {
                // 処理を行わず読み飛ばす
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '/' &&
                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 1] == '/')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 2;

                string debug = string.Empty;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\n' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '\r')
                    {
                        Singleton<AdventureController>.Instance.DebugLog(debug);
                        break;
                    }

                    debug += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                }
            }
            // 文字だった場合
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '[')
            {
                // Glyphs get the fade-in time in seconds plus the x and arrange layout parameters.
                CreateWord(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut], Singleton<AdventureController>.Instance.ctrlObj.StConversation.transform, fadein, x, arrange);

                // Waits only in one-at-a-time mode and never during a cut.
                if (!Singleton<AdventureController>.Instance.ctrlData.isCut && fadeinOne == 1)
                {
                    yield return new WaitForSeconds(Singleton<AdventureController>.Instance.ctrlData.ScenrioSpeed);
                }
            }
            // コマンドだった場合
            else
            {
                // [から始まるコマンドのセットアップ
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                string tag = string.Empty;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
                    {
                        // 文章送りのタグを参照する
                        StartCoroutine(Singleton<AdventureController>.Instance.ReadText(tag));
                        // The same hand-off as in Conversation: the handler has already run up to
                        // its first yield when this step back is made.
                        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                        while (Singleton<AdventureController>.Instance.ctrlData.isWait || Singleton<AdventureController>.Instance.ctrlData.isConWait)
                        {
                            yield return 0;
                        }

                        break;
                    }
                    else
                    {
                        tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                // In one-at-a-time mode the cursor steps past the tap command at once. Otherwise
                // it steps past only after the automatic fast-forward advance below, so a manual
                // tap leaves it where it was.
                if (Singleton<AdventureController>.Instance.ctrlData.isTap)
                {
                    if (fadeinOne == 1)
                    {
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }

                    // 早送り
                    if (Singleton<AdventureController>.Instance.ctrlData.isFastForward)
                    {
						// Fast forward answers the tap automatically, as in Conversation:
						// collider, five single-frame yields, then collider and tap cursor
						// destroyed and isTap cleared.
						Singleton<AdventureController>.Instance.ctrlInstance.InstanceAdvCollider();
                        yield return 0;
						yield return 0;
						yield return 0;
						yield return 0;
						yield return 0;
						Singleton<AdventureController>.Instance.ctrlInstance.DestroyAdvCollider();
						Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();
                        Singleton<AdventureController>.Instance.ctrlData.isTap = false;

                        if (fadeinOne == 0)
                        {
                            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                        }
                    }

                    break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Cleared on every exit of the loop, marking the centred block as fully created.
        Singleton<AdventureController>.Instance.ctrlData.isConversation = false;
    }

    public void StWindowOnly()
	{
        // Parses type, name, x and y; name is read as a string through GetStr.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // スタンディング情報取得
        int type = 0;
        // When no name key is given, name stays empty, and the plate and the plate-width widening
        // are both skipped.
        string name = string.Empty;
        float x = 0f;
        float y = 0f;

        // コマンドされたスタンディングの情報を取得する
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
                {
                    string p = string.Empty;
                    ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                    while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                    {
                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        {
                            break;
                        }
                        else
                        {
                            p += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                        }
                    }

                    switch (p)
                    {
                        // 【type】コマンドの場合
                        case "type":
                            type = Singleton<AdventureController>.Instance.GetInt();
                            break;
                        // 【名前】コマンドの場合
                        case "name":
                            name = Singleton<AdventureController>.Instance.GetStr();
                            break;
                        case "x":
                            x = Singleton<AdventureController>.Instance.GetFloat();
                            break;
                        case "y":
                            y = Singleton<AdventureController>.Instance.GetFloat();
                            break;
                        // コマンドが該当しなかった場合
                        default:
                            break;
                    }
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // アドベンチャーシナリオのスタンディング格納フラグを有る状態に
        Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly = true;

		// With isStWindowOnly set above, DeleteConversation, FontMaxSize and NextLine use their
		// window-only layouts until St clears the flag. As in St, the previous balloon is
		// destroyed first.
		foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.ST_Dic)
		{
			Destroy(loop.Value);
		}

		Singleton<AdventureController>.Instance.ctrlData.ST_Dic.Clear();

        GameObject copy_obj = null;

		// Types 0, 1 and 2 pick the three window-only prefabs; the layout below branches on the
		// same numbers.
		if (type == 0)
		{
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon04Pre;
		}
		else if (type == 1)
		{
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon05Pre;
		}
		else if (type == 2)
		{
			copy_obj = Singleton<AdventureController>.Instance.ctrlObj.TextBalloon06Pre;
		}

		// instantiate balloon window
        GameObject go = Instantiate(copy_obj);

        go.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.ConversationContent.transform);
        // Drawn beneath the other children of ConversationContent, as in St.
        go.transform.SetAsFirstSibling();

        // テキストバルーンの位置調整
        RectTransform goRec = go.GetComponent<RectTransform>();
        RectTransform window = go.transform.GetChild(0).GetComponent<RectTransform>();

        // Measures the following text before any size below is computed.
        SetWordCount();

		// Same plate-width rule as St (24 per character plus 40, at least 200), applied only when
		// a name is given.
		if (name != string.Empty)
		{
			// 横の最低文字数が200文字以下だった場合は200文字にする
			int x_size = 24 * name.Length + 40;
			x_size = x_size < 200 ? 200 : x_size;

			// 横長が最長文章より小さい場合は無誤差の横長を変更する
			if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < x_size)
			{
				Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = x_size;
			}
		}

		// The pivot is switched to the centre, then to the top-left corner for the resize, then
		// back to the centre, and the frame is finally put at its parent's origin; the end state
		// is a frame centred on the balloon root.
		window.pivot = new Vector2(0.5f, 0.5f);

        // テキストバルーンの位置調整
		goRec.localPosition = new Vector3(x, y, 0f);
		goRec.localScale = Vector3.one;
		window.pivot = new Vector2(0f, 1f);
        // Height is MaxHeightSize + 115 - 40 plus the line gaps for types 0 and 2, and the same
        // without the -40 for type 1. A block of 96 over 3 rows gives 96 + 75 + 10 = 181 (221 for
        // type 1); the width is MaxWidthSize + 200.
        window.sizeDelta = type != 1 ? new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + windoHeight - 40f + (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * newLinePosY) :
                                                                   new Vector2(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + windoWidth, Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize + windoHeight + (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * newLinePosY);
		window.pivot = new Vector2(0.5f, 0.5f);
        window.localPosition = Vector3.zero;

		// Stored under key -1 rather than a character id, so for IsDisUp an upcoming st command
		// with a character id does not match this balloon.
		Singleton<AdventureController>.Instance.ctrlData.ST_Dic.Add(-1, go);
        Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow = go;

		// The previous glyph container is destroyed before the new one is created.
		if (Singleton<AdventureController>.Instance.ctrlObj.Conversation != null)
		{
			Destroy(Singleton<AdventureController>.Instance.ctrlObj.Conversation);
			Singleton<AdventureController>.Instance.ctrlObj.Conversation = null;
		}

        // Mask and text area are resolved as in St: the frame's first child is the mask for types
        // 1 and 2.
        Transform mask = go.transform.GetChild(0);
        Transform text = go.transform.GetChild(0);
        RectTransform maskRec = window;

		if (type == 1 || type == 2)
        {
            mask = mask.GetChild(0);
            maskRec = mask.GetComponent<RectTransform>();
            maskRec.localPosition = window.localPosition;
			maskRec.localScale = window.localScale;
            maskRec.sizeDelta = window.sizeDelta;
            maskRec.pivot = window.pivot;
            window.localPosition = Vector3.zero;
		}

		text = type == 0 ? go.transform.GetChild(1) : mask.parent.GetChild(1);

        RectTransform textRec = text.GetComponent<RectTransform>();
		RectTransform matRec = mask.GetComponent<RectTransform>();

		textRec.pivot = new Vector2(0, 1);
		// The text area is 60 shorter than the mask (70 for type 1), then grown by the height
		// MaxRow lines of FontSize do not account for, plus line gaps. It sits exactly at the
		// mask's position, without St's downward offset.
		textRec.sizeDelta = type != 1 ? new Vector2(matRec.sizeDelta.x, matRec.sizeDelta.y - 60) : new Vector2(matRec.sizeDelta.x, matRec.sizeDelta.y - 70);
		textRec.sizeDelta = new Vector2(textRec.sizeDelta.x, textRec.sizeDelta.y + (Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize - Singleton<AdventureController>.Instance.ctrlData.MaxRow * Singleton<AdventureController>.Instance.ctrlData.FontSize) + (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * newLinePosY);
		textRec.localPosition = new Vector3(matRec.localPosition.x, matRec.localPosition.y, matRec.localPosition.z);
		textRec.localScale = matRec.localScale;
		textRec.pivot = matRec.pivot;

		// 文字送りの表示オブジェクトの生成
		GameObject conversation = Singleton<AdventureController>.Instance.ctrlInstance.InstanceConversation(text);

		// Copies the root's scale onto the container, as in St.
		RectTransform rt = conversation.GetComponent<RectTransform>();
        rt.localScale = goRec.localScale;
        Singleton<AdventureController>.Instance.ctrlObj.Conversation = conversation;

        // Distance from the frame's top edge to the first line: 62.5, or 78.25 for type 1.
        float conversationPosY = 62.5f;

		if (type == 1)
        {
            conversationPosY = 78.25f;
        }

        // Start position used by DeleteConversation: x = -(MaxWidthSize + 100) / 2 + 100, y = half
        // the frame height minus the distance above. Width 480 and frame height 181 give x -190
        // and y 28. It must be set before the DeleteConversation call below.
        conversationPos = new Vector3(-(Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + 100f) / 2f + 100f, (window.sizeDelta.y / 2f) - conversationPosY, 0f);

		// Clears the new container and moves it to conversationPos, because isStWindowOnly is now
		// set.
		DeleteConversation();

        // For type 2 the container moves to the balloon root, keeping its world position.
        if (type == 2)
        {
            conversation.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow.transform);
        }

        // No name given, so no plate.
        if (name == string.Empty)
        {
            return;
        }

		// アドベンチャーシナリオ発言者の名前欄の処理
		GameObject nameObj = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.CharaNamePre);

		// The plate joins the balloon root for type 0, or the frame (the mask's parent) otherwise,
		// and is set as last sibling.
		if (type == 0)
		{
			nameObj.transform.SetParent(go.transform);
		}
		else
		{
			nameObj.transform.SetParent(matRec.transform.parent);
		}

		nameObj.transform.SetAsLastSibling();

		RectTransform nameObjrect = nameObj.GetComponent<RectTransform>();

		// 名前の設定
		nameObj.transform.GetChild(0).GetComponent<Text>().text = name;

		if (type != 1)
		{
			// The plate is anchored 35 in from the frame's left edge and 10 above its top edge: a
			// 680 by 181 frame gives (-305, 100.5). Type 1 sits 1 below the top edge instead.
			nameObjrect.anchoredPosition = new Vector2(-window.sizeDelta.x / 2f + 35f, window.sizeDelta.y / 2f + 10f);
		}
		else
		{
			nameObjrect.anchoredPosition = new Vector2(-window.sizeDelta.x / 2f + 35f, window.sizeDelta.y / 2f - 1f);
		}

		nameObjrect.localPosition = new Vector3(nameObjrect.localPosition.x, nameObjrect.localPosition.y, 0f);
		// Z is zeroed and the root's scale copied, as for the St plate.
		nameObjrect.localScale = goRec.localScale;

        // For type 2 the plate moves to the balloon root after positioning, keeping its world
        // position.
        if(type == 2)
        {
            nameObj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow.transform);
        }
	}

    /// <summary>
    /// ルビ用初期宣言コマンド
    /// </summary>
    public void Ruby()
    {
        // Parses length and text into the rubyLen and rubyText fields.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "length":
                        // length is handed, together with the reading text, to CreateRuby on the
                        // next glyph; SetWordCount compares it with the text's length when
                        // measuring.
                        rubyLen = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "text":
                        rubyText = Singleton<AdventureController>.Instance.GetStr();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // isRuby makes the next glyph created by CreateWord carry the reading; CreateWord clears
        // it, so one command decorates one glyph.
        Singleton<AdventureController>.Instance.ctrlData.isRuby = true;
    }

    /// <summary>
    /// 指定位置のルビの最大サイズ
    /// </summary>
    public void RubyMaxSize()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        // With no size key, half of defaultFontSize is used.
        int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "size":
                        size = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }

        // Moves the pen down by half the size with integer halving, so size 25 moves it 12.
        // SetWordCount adds the same half to the block height beforehand.
        Singleton<AdventureController>.Instance.ctrlData.currentPosY -= size / 2;
    }

    /// <summary>
    /// チュートリアルアドベンチャーのスキップ処理
    /// </summary>
    public void SkipTutoAdv()
    {
        // Starts one past the cursor and scans forward for the next tuto_wait, end or set_popup
        // tag; every command in between is passed over without running.
        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '[')
            {
                // Each tag's name is collected up to its first ',' or ']'.
                string tag = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
                    {
                        // A stop tag tears down everything the scenario has spawned, then rewinds
                        // the cursor so the stop tag itself runs next.
                        if (tag == "tuto_wait" || tag == "end" || tag == "set_popup")
                        {
							// The soul crystal, tap cursor, skip popup, both glyph containers, the
							// UI screen and the current balloon are destroyed and their references
							// nulled, then AdventureFlagInit resets the controller's flags.
							Singleton<AdventureController>.Instance.ctrlInstance.DestroySoulCrystal();
							Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();

							Destroy(Singleton<AdventureController>.Instance.ctrlObj.SkipPopup);
							Singleton<AdventureController>.Instance.ctrlObj.SkipPopup = null;

							Destroy(Singleton<AdventureController>.Instance.ctrlObj.Conversation);
							Singleton<AdventureController>.Instance.ctrlObj.Conversation = null;

							Destroy(Singleton<AdventureController>.Instance.ctrlObj.StConversation);
							Singleton<AdventureController>.Instance.ctrlObj.StConversation = null;

							Destroy(Singleton<AdventureController>.Instance.ctrlObj.UIScreen);
							Singleton<AdventureController>.Instance.ctrlObj.UIScreen = null;

							Destroy(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow);
							Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow = null;

							Singleton<AdventureController>.Instance.AdventureFlagInit();

							// すべてのオブジェクトを削除する
							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SaveScreen)
							{
								// Objects in each registry are destroyed first and the
								// dictionaries emptied afterwards, because clearing a dictionary
								// while enumerating it throws.
								Destroy(loop.Value);
							}

							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetChara)
							{
								Destroy(loop.Value);
							}

							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetMiniChara)
							{
								Destroy(loop.Value);
							}

							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetEnemy)
							{
								Destroy(loop.Value);
							}

							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetEffect)
							{
								Destroy(loop.Value);
							}

							// UnitShadowDic holds one inner dictionary per load type; each inner
							// object is destroyed before the outer dictionary is cleared.
							foreach (KeyValuePair<AdventureData.LoadType, Dictionary<int, GameObject>> loop in Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic)
							{
								foreach (KeyValuePair<int, GameObject> loop2 in loop.Value)
								{
									Destroy(loop2.Value);
								}
							}

							foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SeDic)
							{
								Destroy(loop.Value);
							}

							Singleton<AdventureController>.Instance.ctrlData.SaveScreen.Clear();
							Singleton<AdventureController>.Instance.ctrlData.SetChara.Clear();
							Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.Clear();
							Singleton<AdventureController>.Instance.ctrlData.SetEnemy.Clear();
							Singleton<AdventureController>.Instance.ctrlData.SetEffect.Clear();
							Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.Clear();
							Singleton<AdventureController>.Instance.ctrlData.SeDic.Clear();

							// The single unit and enemy voice sources are destroyed and their
							// voice data unloaded only when a source exists.
							if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null)
							{
								Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.gameObject);
								Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom = null;
								Singleton<AdventureController>.Instance.UnLoadUnitVoice();
							}

							if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy != null)
							{
								Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.gameObject);
								Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy = null;
								Singleton<AdventureController>.Instance.UnLoadEnemyVoice();
							}

							if (Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom != null)
							{
								// MultipleVoiceData is read with MultipleCurrentCriAtom's keys, so
								// every key of the one must exist in the other; both are emptied
								// after the loop.
								foreach (KeyValuePair<int, CriAtomSource> loop in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
								{
									Destroy(Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom[loop.Key].gameObject);
									Singleton<AdventureController>.Instance.OneUnLoadUnitVoice(Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].voice_id, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].voice_type, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].cue_name);
								}

								Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.Clear();
								Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom.Clear();
							}

							// Stops and destroys the multiple-voice playback through the sound
							// controller.
							Singleton<AdventureController>.Instance.ctrlSound.StopDestroyMultipleVoice();

							// Null entries are skipped; the rest are destroyed and nulled, and the
							// list is emptied afterwards.
							for (int i = 0; i < Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Count; i++)
							{
								if (Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i] == null)
								{
									continue;
								}

								Destroy(Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i]);
								Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i] = null;
							}

							Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Clear();

							// Hides the skip button once the skip has happened.
							Singleton<AdventureController>.Instance.ctrlButton.SkipButton.gameObject.SetActive(false);

							// Rewinds to one before the tag's '['. For "[end]" with '[' at p, the
							// cursor is on ']' at p + 4, and p + 4 - (3 + 2) = p - 1, so the
							// caller's next increment lands on '[' and the stop tag runs normally.
							Singleton<AdventureController>.Instance.ctrlData.ScenarioConut = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut - (tag.Length + 2);
                            isNewLine = false;
                            isNewWord = true;
                            return;

						}

						// Any other tag ends on its ',' or ']' and the outer increment moves on;
						// its parameters are then passed over as plain text.
						break;
                    }
                    else
                    {
                        tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
    }

    /// <summary>
    /// スキップポイントがスキップしていいか確認する
    /// </summary>
    public void SkipCheck()
    {
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else
            {
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
            }
        }

        // Only raises isSkipCheck; NotSetSkipPoint clears it.
        Singleton<AdventureController>.Instance.ctrlData.isSkipCheck = true;
    }

    /// <summary>
    /// チュートリアルアドベンチャーのスキップ処理（スキップポイント）
    /// </summary>
    public void SetSkipPoint()
    {
		// Scans forward from one past the cursor for a "[set_skip_point]" tag. When it is found,
		// the scene is torn down as in SkipTutoAdv and isSkip is set.
		++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '[')
			{
				string tag = string.Empty;

				++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
				{
					// Matches only when the collected tag equals set_skip_point exactly and is
					// closed by ']'.
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']' && tag == "set_skip_point")
					{
						// Same teardown as SkipTutoAdv, except that the soul crystal and skip
						// button are left alone and the cursor is not rewound.
						Singleton<AdventureController>.Instance.ctrlInstance.DestroyTapCursol();

						Destroy(Singleton<AdventureController>.Instance.ctrlObj.SkipPopup);
						Singleton<AdventureController>.Instance.ctrlObj.SkipPopup = null;

                        Destroy(Singleton<AdventureController>.Instance.ctrlObj.Conversation);
						Singleton<AdventureController>.Instance.ctrlObj.Conversation = null;

						Destroy(Singleton<AdventureController>.Instance.ctrlObj.StConversation);
						Singleton<AdventureController>.Instance.ctrlObj.StConversation = null;

						Destroy(Singleton<AdventureController>.Instance.ctrlObj.UIScreen);
						Singleton<AdventureController>.Instance.ctrlObj.UIScreen = null;

						Destroy(Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow);
						Singleton<AdventureController>.Instance.ctrlObj.CurrentWindow = null;

						Singleton<AdventureController>.Instance.AdventureFlagInit();

						// すべてのオブジェクトを削除する
						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SaveScreen)
						{
							Destroy(loop.Value);
						}

						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetChara)
						{
							Destroy(loop.Value);
						}

						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetMiniChara)
						{
							Destroy(loop.Value);
						}

						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetEnemy)
						{
							Destroy(loop.Value);
						}

						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SetEffect)
						{
							Destroy(loop.Value);
						}

						foreach (KeyValuePair<AdventureData.LoadType, Dictionary<int, GameObject>> loop in Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic)
						{
							foreach (KeyValuePair<int, GameObject> loop2 in loop.Value)
							{
								Destroy(loop2.Value);
							}
						}

						foreach (KeyValuePair<int, GameObject> loop in Singleton<AdventureController>.Instance.ctrlData.SeDic)
						{
							Destroy(loop.Value);
						}

						Singleton<AdventureController>.Instance.ctrlData.SaveScreen.Clear();
						Singleton<AdventureController>.Instance.ctrlData.SetChara.Clear();
						Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.Clear();
						Singleton<AdventureController>.Instance.ctrlData.SetEnemy.Clear();
						Singleton<AdventureController>.Instance.ctrlData.SetEffect.Clear();
						Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.Clear();
						Singleton<AdventureController>.Instance.ctrlData.SeDic.Clear();

						if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null)
						{
							Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.gameObject);
							Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom = null;
							Singleton<AdventureController>.Instance.UnLoadUnitVoice();
						}

						if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy != null)
						{
							Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.gameObject);
							Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy = null;
							Singleton<AdventureController>.Instance.UnLoadEnemyVoice();
						}

						if (Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom != null)
						{
							foreach (KeyValuePair<int, CriAtomSource> loop in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
							{
								Destroy(Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom[loop.Key].gameObject);
								Singleton<AdventureController>.Instance.OneUnLoadUnitVoice(Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].voice_id, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].voice_type, Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[loop.Key].cue_name);
							}

							Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.Clear();
							Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom.Clear();
						}

						Singleton<AdventureController>.Instance.ctrlSound.StopDestroyMultipleVoice();

						for (int i = 0; i < Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Count; i++)
						{
							if (Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i] == null)
							{
								continue;
							}

							Destroy(Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i]);
							Singleton<AdventureController>.Instance.ctrlData.AnimEffectList[i] = null;
						}

						Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Clear();

						// isSkip stops the Conversation loop at its next check. The cursor stays
						// on this tag's ']', and EndSkipPoint later clears the flag.
						Singleton<AdventureController>.Instance.ctrlData.isSkip = true;

						return;

					}
					else
					{
						tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];

                        // Each new character must equal the target's character at the same index,
                        // so a tag is dropped as soon as it stops being a prefix: "[set_x" breaks
                        // on the x. The cursor stays on that character and the outer increment
                        // moves past it.
                        if (tag[tag.Length - 1] != "set_skip_point"[tag.Length - 1])
                        {
                            break;
                        }

						++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
					}
				}
			}

			++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
		}
    }

    /// <summary>
    /// スキップポイント飛ばし
    /// </summary>
    public void NotSetSkipPoint()
    {
        // Clears the flag SkipCheck set, then moves the cursor to the ']' of the next
        // "[end_skip_point]", passing over everything in between without running it.
        Singleton<AdventureController>.Instance.ctrlData.isSkipCheck = false;
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '[')
            {
                string tag = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']' &&
                        tag == "end_skip_point")
                    {
                        // Returns with the cursor on that ']'; if no such tag exists, the cursor
                        // ends at the end of the text.
                        return;
                    }
                    else
                    {
                        tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];

                        // Same prefix match as SetSkipPoint: a tag is dropped at the first
                        // character that differs from end_skip_point.
                        if (tag[tag.Length - 1] != "end_skip_point"[tag.Length - 1])
                        {
                            break;
                        }

                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
    }

    /// <summary>
    /// スキップポイント終了
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator EndSkipPoint()
	{
        // isSkipAlpha stays up for the whole fade and is cleared at the very end.
        isSkipAlpha = true;
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else
            {
                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
            }
        }

		// The skip screen's image is made opaque black and then faded out.
		Image image = Singleton<AdventureController>.Instance.ctrlObj.SkipScreen.GetComponent<AdventureScreenController>().image;
		image.color = new Color(0f, 0f, 0f, 1f);

		float time = 0.5f;
		// Alpha step per fixed update is (1 / 0.5) / targetFrameRate: at 60 that is about 0.033,
		// so the fade takes about 30 steps.
		float alpha = (1f / (time) ) / Application.targetFrameRate;
		float delta = 1f;

		while (true)
		{
			delta -= alpha;
			image.color = new Color(0f, 0f, 0f, delta);

			if (delta <= 0.0f)
			{
				break;
			}

			yield return new WaitForFixedUpdate();
		}

		// isSkip is cleared only after the fade, which lets the text loops run again; the skip
		// screen is then destroyed.
		Singleton<AdventureController>.Instance.ctrlData.isSkip = false;
		Destroy(Singleton<AdventureController>.Instance.ctrlObj.SkipScreen);
        Singleton<AdventureController>.Instance.ctrlObj.SkipScreen = null;

		isSkipAlpha = false;
	}

    /// <summary>
    /// 文字生成
    /// </summary>
    /// <param name="word"> 単語 </param>
    /// <param name="parent"> 親オブジェクト </param>
    /// <param name="alphaTime"> フォントのフェードタイム </param>
    /// <param name="x"> 位置（ｘ座標）</param>
    /// <param name="arrange">  0:自由位置 1:中央 2:右端 </param>
    private void CreateWord(char word, Transform parent, float alphaTime = -1f, float x = 0f, int arrange = 0)
    {
        // Each call creates one glyph object from TextPre under the given container.
        GameObject go = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TextPre);
        go.transform.SetParent(parent);

        RectTransform rt = go.GetComponent<RectTransform>();

        rt.localScale = Vector3.one;
        // Keeps the glyph's x and y but zeroes z.
        rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0.0f);

        // The line drop happens on the first glyph after NewLine, while the pen is still at
        // defaultPosX. The centred x and RubyVarPos are applied only afterwards; applied first,
        // they would move currentPosX off defaultPosX and the drop would be skipped.
        if (Singleton<AdventureController>.Instance.ctrlData.defaultPosX == Singleton<AdventureController>.Instance.ctrlData.currentPosX && isNewLine)
        {
            if (isFontMax)
            {
                // After FontMaxSize the drop is half the new line maximum plus half the previous
                // one plus the gap: 40 and 28 give 20 + 14 + 5 = 39.
                Singleton<AdventureController>.Instance.ctrlData.currentPosY -= (Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize / 2) + (Singleton<AdventureController>.Instance.ctrlData.PrevMaxFontSize / 2) + newLinePosY;
            }
            else
            {
                // Otherwise the drop is a full LastMaxFontSize plus the gap: 28 + 5 = 33.
                Singleton<AdventureController>.Instance.ctrlData.currentPosY -= Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize + newLinePosY;
            }
            isNewLine = false;
            // The line just started becomes the previous line for the next drop.
            Singleton<AdventureController>.Instance.ctrlData.PrevMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.LastMaxFontSize;
        }

        // In a centred block each line start is set to x, or shifted by arrange. For arrange 1 and
        // 2 the x term cancels: x - (count / 2 + x) = -count / 2, so a measured width of 168
        // starts the line at -84, and at -168 for arrange 2.
        if (Singleton<AdventureController>.Instance.ctrlData.defaultPosX == Singleton<AdventureController>.Instance.ctrlData.currentPosX && Singleton<AdventureController>.Instance.ctrlData.isStWindow)
        {
            Singleton<AdventureController>.Instance.ctrlData.currentPosX = x;
            if (arrange == 1)
            {
                // SetSentenceCount measures from the character after the cursor up to the end of
                // the line.
                Singleton<AdventureController>.Instance.ctrlData.currentPosX -= (SetSentenceCount() / 2) + x;
            }
            else if (arrange == 2)
            {
                Singleton<AdventureController>.Instance.ctrlData.currentPosX -= SetSentenceCount() + x;
            }
        }

        // The font-max drop rule is used for one line start only.
        isFontMax = false;

        // A font size change since the previous glyph re-centres the pen through SetWordPos before
        // this glyph is placed.
        if (Singleton<AdventureController>.Instance.ctrlData.FontSize != Singleton<AdventureController>.Instance.ctrlData.PrevFontSize)
        {
            SetWordPos();
        }

        if(isNewWord)
        {
            isNewWord = false;
            // Adds RubyVarPos, measured by SetWordCount for a reading wider than its base
            // characters at the start of a line, to the first glyph's x.
            Singleton<AdventureController>.Instance.ctrlData.currentPosX += Singleton<AdventureController>.Instance.ctrlData.RubyVarPos;
        }

        // y is centred on the line by subtracting half the font size. x advances by a full
        // FontSize per glyph, so with FontSize 28 glyphs sit at 0, 28, 56 and so on.
        rt.anchoredPosition = new Vector3(Singleton<AdventureController>.Instance.ctrlData.currentPosX, Singleton<AdventureController>.Instance.ctrlData.currentPosY - Singleton<AdventureController>.Instance.ctrlData.FontSize / 2f);
        Singleton<AdventureController>.Instance.ctrlData.currentPosX += Singleton<AdventureController>.Instance.ctrlData.FontSize;

        Text text = go.GetComponent<Text>();
        text.text = word.ToString();
        text.fontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
        // Colour comes from the last FontColor command, or from whatever currentFontColor held
        // before it.
        text.color = Singleton<AdventureController>.Instance.ctrlData.currentFontColor;

        // -1 is the default that leaves the prefab's fade time unchanged; CenterSt passes its
        // fadein in seconds.
        if (alphaTime != -1f)
        {
            go.GetComponent<AdventureFontAlpha>().time = alphaTime;
        }

        if (Singleton<AdventureController>.Instance.ctrlData.isRuby)
        {
            // フラグは消しておく
            Singleton<AdventureController>.Instance.ctrlData.isRuby = false;

            // The ruby controller is attached to this glyph, and its CreateRuby coroutine is
            // started on this controller with the glyph's parent, the stored reading, its length
            // and the fade time.
            var rubyController = go.AddComponent<AdventureRubyController>();

            IEnumerator coroutine = rubyController.CreateRuby(parent, rubyText, rubyLen, alphaTime);
            StartCoroutine(coroutine);
        }
    }

    /// <summary>
    /// 文字ごとの表示位置を調整する処理
    /// </summary>
    private void SetWordPos()
    {
        // Moves back half the previous glyph's size, unless the pen is at the line start.
        if (Singleton<AdventureController>.Instance.ctrlData.currentPosX != Singleton<AdventureController>.Instance.ctrlData.defaultPosX)
        {
            Singleton<AdventureController>.Instance.ctrlData.currentPosX -= Singleton<AdventureController>.Instance.ctrlData.PrevFontSize / 2;
        }

        // At the line start with the default size nothing moves.
        if (Singleton<AdventureController>.Instance.ctrlData.currentPosX == Singleton<AdventureController>.Instance.ctrlData.defaultPosX
            && Singleton<AdventureController>.Instance.ctrlData.FontSize == Singleton<AdventureController>.Instance.ctrlData.defaultFontSize)
        {
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.currentPosX == Singleton<AdventureController>.Instance.ctrlData.defaultPosX
                 && Singleton<AdventureController>.Instance.ctrlData.FontSize > Singleton<AdventureController>.Instance.ctrlData.defaultFontSize)
        {
            // At the line start with a larger font, the pen moves right by half the excess: 40
            // against 28 gives +6.
            Singleton<AdventureController>.Instance.ctrlData.currentPosX += Singleton<AdventureController>.Instance.ctrlData.FontSize / 2 - Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2;

            // In a centred block the first size change also shifts the whole StConversation
            // container by -F/2 - D/2 + P/2 (F current, D default, P previous size). This happens
            // once, because isInitLine is then cleared.
            if (isInitLine && Singleton<AdventureController>.Instance.ctrlData.isStWindow)
            {
                Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition = new Vector3(
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.x - (Singleton<AdventureController>.Instance.ctrlData.FontSize / 2) - (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2) + (Singleton<AdventureController>.Instance.ctrlData.PrevFontSize / 2),
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.y,
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.z);
                isInitLine = false;
            }
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.FontSize >= Singleton<AdventureController>.Instance.ctrlData.defaultFontSize)
        {
            // Mid-line with a size at or above the default, this and the earlier step together
            // move the pen by (F - P) / 2: pen 56, P 28 and F 40 give 56 - 14 + 20 = 62.
            Singleton<AdventureController>.Instance.ctrlData.currentPosX += Singleton<AdventureController>.Instance.ctrlData.FontSize / 2;
            if (isInitLine && Singleton<AdventureController>.Instance.ctrlData.isStWindow)
            {
                Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition = new Vector3(
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.x - (Singleton<AdventureController>.Instance.ctrlData.FontSize / 2) + (Singleton<AdventureController>.Instance.ctrlData.PrevFontSize / 2),
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.y,
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.z);
                isInitLine = false;
            }
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.currentPosX == Singleton<AdventureController>.Instance.ctrlData.defaultPosX
                 && Singleton<AdventureController>.Instance.ctrlData.FontSize < Singleton<AdventureController>.Instance.ctrlData.defaultFontSize)
        {
            // At the line start with a smaller font, the pen moves left by half the shortfall: 20
            // against 28 gives -4.
            Singleton<AdventureController>.Instance.ctrlData.currentPosX -= Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2 - Singleton<AdventureController>.Instance.ctrlData.FontSize / 2;
            if (isInitLine && Singleton<AdventureController>.Instance.ctrlData.isStWindow)
            {
                Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition = new Vector3(
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.x + (Singleton<AdventureController>.Instance.ctrlData.FontSize / 2) - (Singleton<AdventureController>.Instance.ctrlData.defaultFontSize / 2) + (Singleton<AdventureController>.Instance.ctrlData.PrevFontSize / 2),
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.y,
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.z);
                isInitLine = false;
            }
        }
        else if (Singleton<AdventureController>.Instance.ctrlData.FontSize < Singleton<AdventureController>.Instance.ctrlData.defaultFontSize)
        {
            // Mid-line with a smaller font, the pen moves back by a further F / 2, a total of (P +
            // F) / 2 for this call.
            Singleton<AdventureController>.Instance.ctrlData.currentPosX -= Singleton<AdventureController>.Instance.ctrlData.FontSize / 2;
            if (isInitLine && Singleton<AdventureController>.Instance.ctrlData.isStWindow)
            {
                Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition = new Vector3(
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.x + (Singleton<AdventureController>.Instance.ctrlData.FontSize / 2) + (Singleton<AdventureController>.Instance.ctrlData.PrevFontSize / 2),
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.y,
                    Singleton<AdventureController>.Instance.ctrlObj.StConversation.GetComponent<RectTransform>().localPosition.z);
                isInitLine = false;
            }
        }

        // Recording the size means the next glyph of the same size skips this method.
        Singleton<AdventureController>.Instance.ctrlData.PrevFontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
    }

    /// <summary>
    /// 会話表示オブジェクトを削除する処理
    /// </summary>
    private void DeleteConversation()
    {
        // Nothing to do when no balloon container exists, as after a skip teardown.
        if (Singleton<AdventureController>.Instance.ctrlObj.Conversation == null)
        {
            return;
        }

        // 文章感覚生成用黄領域の子オブジェクトを削除する
        foreach (Transform go in Singleton<AdventureController>.Instance.ctrlObj.Conversation.transform)
        {
            // Destroy takes effect at the end of the frame, so the children are still in the
            // Transform while it is being walked.
            Destroy(go.gameObject);
        }

        // 文章感覚生成用領域の位置を初期値に戻す
        RectTransform conversationRect = Singleton<AdventureController>.Instance.ctrlObj.Conversation.GetComponent<RectTransform>();

        if(!Singleton<AdventureController>.Instance.ctrlData.isStWindowOnly)
        {
            // For a St balloon, localPosition x 150 is read back as anchored x and multiplied by
            // currentDir, which negates it for a mirrored balloon. y = (MaxRow - 1) * 12 +
            // (MaxHeightSize - MaxRow * defaultFontSize) + (MaxRow - 1) * 5; 3 rows, height 96 and
            // default 28 give 24 + 12 + 10 = 46.
            conversationRect.localPosition = new Vector3(150f, 0f, 0f);
            conversationRect.anchoredPosition = new Vector2(conversationRect.anchoredPosition.x * Singleton<AdventureController>.Instance.ctrlData.currentDir, (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * 12 + (Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize - Singleton<AdventureController>.Instance.ctrlData.MaxRow * Singleton<AdventureController>.Instance.ctrlData.defaultFontSize) + (Singleton<AdventureController>.Instance.ctrlData.MaxRow - 1) * newLinePosY);
        }
        else
        {
            // Window-only balloons start at the conversationPos computed by StWindowOnly.
            conversationRect.localPosition = conversationPos;
        }
    }

    /// <summary>
    /// 次のウィンドウに表示する文章の最大幅、最大高さ、最大行数を求める処理
    /// </summary>
    private void SetWordCount()
    {
        // The measurement results are reset before each scan, including RubyVarPos.
        Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize = 0f;
        Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = 0f;
        Singleton<AdventureController>.Instance.ctrlData.MaxRow = 0;
        Singleton<AdventureController>.Instance.ctrlData.RubyVarPos = 0f;

        // Scans from the character after the cursor, which is the window command's ']', up to the
        // next st, center_st or st_window_only tag; the cursor itself is not moved.
        int next = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 1;

        // width is the current line's width, height the running block height, lineMaxFontSize the
        // tallest font on the line and row its line count; fontSize follows the font_size commands
        // met so far.
        int width = 0;
        int height = 0;
        int fontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
        int lineMaxFontSize = 0;
        int row = 0;
        int rubyTextLen = 0;
        float rubyWidth = 0f;

        bool isEnd = false;

        // isEnd is set on reaching the next window command and stops the scan on the following
        // pass.
        for (int i = next; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
        {
            if (isEnd)
            {
                break;
            }

            // 現在の文章位置が改行コードだった場合
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r' ||
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)8 || // Ucode BackSpace
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)0 || // Ucode NUL
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\t')      // Ucode HT tab
            {
                // Line breaks, backspace, NUL and tab characters take no width.
                continue;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '/' &&
                     Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i + 1] == '/')
            {
                // Script comments are passed over up to the end of their line.
                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
                    {
                        break;
                    }
                }
            }
            // 現在の文章位置が[かどうか確認する
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '[')
            {
                // A tag met before any printed character: its name is collected, and only
                // font_size, ruby_max_size and ruby change the measurement.
                ++i;

                string tag = string.Empty;

                bool isSize = false;
                bool isRuby = false;
                bool isRubySize = false;

                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                    {
                        // Reaching the next window command ends the measurement.
                        if (tag == "st" || tag == "center_st" || tag == "st_window_only")
                        {
                            isEnd = true;
                            break;
                        }

                        if (tag == "font_size")
                        {
                            // For a bare font_size the index steps back onto the tag's last
                            // character, so the size loop below finds ']' without an '=' and the
                            // size falls back to defaultFontSize.
                            --i;
                            isSize = true;
                        }
                        else if (tag == "ruby_max_size")
                        {
                            --i;
                            isRubySize = true;
                        }
                        else
                        {
                            // Any other tag ends at its ']' without effect.
                            break;
                        }
                    }

                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                    {
                        if (tag == "st" || tag == "center_st" || tag == "st_window_only")
                        {
                            isEnd = true;
                            break;
                        }

                        if (tag == "font_size")
                        {
                            // With parameters the index moves past the ',' into the key.
                            ++i;
                            isSize = true;
                        }
                        else if (tag == "ruby_max_size")
                        {
                            ++i;
                            isRubySize = true;
                        }
                        else if (tag == "ruby")
                        {
                            // A ruby tag's parameters are read below from the ',' onward.
                            isRuby = true;
                        }
                        else
                        {
                            // Commas of other tags are not added to the name; collection continues
                            // until ']'.
                            continue;
                        }
                    }

                    // 文字サイズ
                    if (isSize)
                    {
                        int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                break;
                            }
                            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                            {
                                ++i;

                                string param = string.Empty;

                                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                {
                                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                    {
                                        --i;
                                        break;
                                    }

                                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                }

                                // The value runs from '=' to ']', so size must be the last
                                // parameter. int.Parse throws a FormatException for non-integer
                                // text such as 24.5.
                                size = int.Parse(param);
                            }
                        }

                        // Later characters are measured at this size, and the line maximum is
                        // raised when needed.
                        fontSize = size;

                        if (lineMaxFontSize < size)
                        {
                            lineMaxFontSize = size;
                        }

                        // Leaves the tag loop; the outer loop goes on after the tag.
                        break;
                    }

                    // ルビの最大サイズ
                    if (isRubySize)
                    {
                        int rubySize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                break;
                            }
                            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                            {
                                ++i;

                                string param = string.Empty;

                                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                {
                                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                    {
                                        --i;
                                        break;
                                    }

                                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                }

                                rubySize = int.Parse(param);
                            }
                        }

                        // Half the ruby size is added to the block height, matching the downward
                        // pen move in RubyMaxSize.
                        height += rubySize / 2;
                        break;
                    }

                    // ルビ
                    if (isRuby)
                    {
                        string param = string.Empty;
                        int rubyLength = 0;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                break;
                            }
                            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                            {
                                ++i;

                                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                {
                                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                    {
                                        break;
                                    }

                                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                }

                                if (param == "length")
                                {
                                    // GetIntIndex and GetStrIndex read the value that follows
                                    // index i, which points at the '='.
                                    rubyLength = Singleton<AdventureController>.Instance.GetIntIndex(i);
                                }
                                else if (param == "text")
                                {
                                    rubyTextLen = Singleton<AdventureController>.Instance.GetStrIndex(i).Length;
                                }

                                param = string.Empty;
                            }
                        }

                        // Applies when the reading has more than twice as many characters as the
                        // base. With fontSize 28, length 1 and a 4-character text at the line
                        // start: overWidth = 14 * (4 - 2) / 2 = 14, RubyVarPos becomes at least
                        // 14, width starts at 14, and rubyWidth = 14 + 14 + 1 * 14 = 42.
                        if (rubyLength * 2 < rubyTextLen)
                        {
                            if (width == 0)
                            {
                                float overWidth = fontSize / 2 * (rubyTextLen - rubyLength * 2) / 2;
                                Singleton<AdventureController>.Instance.ctrlData.RubyVarPos = Singleton<AdventureController>.Instance.ctrlData.RubyVarPos < overWidth ? overWidth : Singleton<AdventureController>.Instance.ctrlData.RubyVarPos;
                                // MaxWidthSize is raised by the overflow only if it is already
                                // nonzero; at 0 it stays 0.
                                Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize != 0f ? Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + overWidth : 0f;
                                width += (int)overWidth;
                            }

                            // rubyWidth is a second width candidate, compared with the line width
                            // at the next r or n tag.
                            rubyWidth = fontSize * rubyLength / 2 + width + (rubyTextLen - rubyLength * 2) / 2 * fontSize / 2;
                        }

                        break;
                    }

                    // Tag characters other than the handled separators build up the name.
                    tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                }
            }
            else
            {
                // 現在の文章位置が文字
                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    // Inside printed text the same tags are recognised, plus r and n, which close
                    // a line.
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '[')
                    {
                        ++i;
                        string tag = string.Empty;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']' ||
                                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                            {
                                break;
                            }

                            tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                        }

                        // A window command inside the text also ends the measurement.
                        if (tag == "st" || tag == "center_st" || tag == "st_window_only")
                        {
                            isEnd = true;
                            break;
                        }

                        if (tag == "font_size")
                        {
                            // Realigns the index as in the leading-tag case: onto the tag's last
                            // character for a bare tag, past the ',' otherwise.
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                --i;
                            }
                            else
                            {
                                ++i;
                            }

                            int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                                else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                {
                                    ++i;

                                    string param = string.Empty;

                                    for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                    {
                                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                        {
                                            --i;
                                            break;
                                        }

                                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                    }

                                    size = int.Parse(param);
                                }
                            }

                            // Characters after this tag are measured at the new size.
                            fontSize = size;

                            if (lineMaxFontSize < size)
                            {
                                lineMaxFontSize = size;
                            }
                        }
                        else if (tag == "ruby_max_size")
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                --i;
                            }
                            else
                            {
                                ++i;
                            }

                            int rubySize = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                                else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                {
                                    ++i;

                                    string param = string.Empty;

                                    for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                    {
                                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                        {
                                            --i;
                                            break;
                                        }

                                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                    }

                                    rubySize = int.Parse(param);
                                }
                            }

                            // Half the ruby size is added to the block height, as in the
                            // leading-tag case.
                            height += rubySize / 2;
                        }
                        else if (tag == "ruby")
                        {
                            string param = string.Empty;
                            int rubyLength = 0;

                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                                else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                                {
                                    ++i;

                                    for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                    {
                                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                        {
                                            break;
                                        }

                                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                    }

                                    if (param == "length")
                                    {
                                        rubyLength = Singleton<AdventureController>.Instance.GetIntIndex(i);
                                    }
                                    else if (param == "text")
                                    {
                                        rubyTextLen = Singleton<AdventureController>.Instance.GetStrIndex(i).Length;
                                    }

                                    param = string.Empty;
                                }
                            }

                            if (rubyLength * 2 < rubyTextLen)
                            {
                                if (width == 0)
                                {
                                    float overWidth = fontSize / 2 * (rubyTextLen - rubyLength * 2) / 2;
                                    Singleton<AdventureController>.Instance.ctrlData.RubyVarPos = Singleton<AdventureController>.Instance.ctrlData.RubyVarPos < overWidth ? overWidth : Singleton<AdventureController>.Instance.ctrlData.RubyVarPos;
                                    Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize != 0f ? Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + overWidth : 0f;
                                    width += (int)overWidth;
                                }

                                rubyWidth = fontSize * rubyLength / 2 + width + (rubyTextLen - rubyLength * 2) / 2 * fontSize / 2;
                            }
                        }
                        else if (tag == "r")
                        {
                            // r takes no parameters that affect measurement; the index moves to
                            // its ']'.
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                            }

                            // The line's width, or its ruby width if larger, can raise
                            // MaxWidthSize.
                            if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < width)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = width;
                            }

                            if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < rubyWidth)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = rubyWidth;
                            }

                            width = 0;
                            rubyWidth = 0f;

                            // A line that met no font_size counts ctrlData.FontSize, the size in
                            // effect when the scan began, not the local fontSize.
                            if (lineMaxFontSize == 0)
                            {
                                lineMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
                            }

                            // r adds the line to the block height and counts a row, but keeps
                            // height and row running for the next line.
                            height += lineMaxFontSize;
                            lineMaxFontSize = 0;
                            ++row;
                        }
                        else if (tag == "n")
                        {
                            // n closes the line like r and also commits the block.
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                            }

                            if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < width)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = width;
                            }

                            if (Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize < rubyWidth)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize = rubyWidth;
                            }

                            if (lineMaxFontSize == 0)
                            {
                                lineMaxFontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;
                            }

                            height += lineMaxFontSize;

                            // Only n commits height and row count to MaxHeightSize and MaxRow,
                            // keeping the largest block seen, and then every counter restarts.
                            // Three lines at 28 ended by r, r and n give height 84 over 3 rows.
                            if (Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize < height)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxHeightSize = height;
                            }

                            ++row;

                            if (row > Singleton<AdventureController>.Instance.ctrlData.MaxRow)
                            {
                                Singleton<AdventureController>.Instance.ctrlData.MaxRow = row;
                            }

                            width = 0;
                            height = 0;
                            lineMaxFontSize = 0;
                            row = 0;
                            rubyWidth = 0f;
                        }
                        else
                        {
                            // Any other tag is passed over up to its ']'.
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r' ||
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)8 || // Ucode BackSpace
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)0 || // Ucode NUL
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\t')      // Ucode HT tab
                        {
                            continue;
                        }
                        else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '/' &&
                                 Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i + 1] == '/')
                        {
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                                    Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Each printed character adds the current fontSize: ten characters at
                            // 28 make a width of 280.
                            width += fontSize;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 文章を上にずらすか判定する処理
    /// </summary>
    /// <returns> 文章を上にずらす場合は true </returns>
    private bool IsDisUp()
    {
        // isTet becomes true at a center_st or st_window_only tag, which ends the scan with false.
        bool isTet = false;

        // Scans from the character after the cursor without moving it.
        int next = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 1;

        for (int i = next; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
        {
            // 現在の文章位置が改行コードだった場合
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
            {
                continue;
            }
            // 現在の文章位置が[か調べる
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '[')
            {
                ++i;

                string tag = string.Empty;

                while (i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    // An st tag with parameters: its id value is looked up in ST_Dic. St and
                    // StWindowOnly keep only the current balloon there, so this tells whether the
                    // next st targets the balloon already on screen.
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',' && tag == "st")
                    {
                        while (i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                break;
                            }
                            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                            {
                                string name = string.Empty;

                                ++i;

                                while (i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                                {
                                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                    }

                                    ++i;
                                }

                                // Only the id key decides; the scan of other keys just moves on.
                                if (name == "id")
                                {
                                    ++i;

                                    string text = string.Empty;

                                    while (i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                                    {
                                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']' ||
                                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                                        {
                                            --i;
                                            break;
                                        }
                                        else
                                        {
                                            text += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                        }

                                        ++i;
                                    }

                                    // int.Parse throws a FormatException for a non-integer id.
                                    int disIndex = int.Parse(text);

                                    if (!Singleton<AdventureController>.Instance.ctrlData.ST_Dic.ContainsKey(disIndex))
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                            }

                            ++i;
                        }
                    }
                    else
                    {
                        // A centre or window-only command ends the scan with false, whether it has
                        // parameters or not.
                        if ((Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']') &&
                            (tag == "center_st" || tag == "st_window_only"))
                        {
                            isTet = true;
                            break;
                        }

                        // Any other tag is passed over at its ']' and the scan continues after it.
                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                        {
                            break;
                        }
                    }

                    tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                    ++i;
                }

                if (isTet)
                {
                    break;
                }
            }
            // 現在の文章位置が//,デバッグかどうか調べる
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '/' &&
                     Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i + 1] == '/')
            {
                // Script comments are passed over up to the end of their line.
                while (i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
                    {
                        break;
                    }

                    ++i;
                }
            }
            else
            {
                // 現在の文章位置が文字
                return true;
            }
        }

        // Reached at the end of the text, or after a centre or window-only command.
        return false;
    }

    /// <summary>
    /// 文章送りの文章をふわっと消す処理
    /// </summary>
    /// <param name="time"> フェード時間（ミリ秒） </param>
    /// <returns></returns>
    private IEnumerator WaitNewLine(float time)
    {
        CanvasGroup group = null;

        if (Singleton<AdventureController>.Instance.ctrlData.isStWindow)
        {
            // A CanvasGroup added to the active container fades all its glyphs through a single
            // alpha value.
            group = Singleton<AdventureController>.Instance.ctrlObj.StConversation.AddComponent<CanvasGroup>();
        }
        else
        {
            group = Singleton<AdventureController>.Instance.ctrlObj.Conversation.AddComponent<CanvasGroup>();
        }

        // Alpha step per fixed update is 1 / (time / 1000) / targetFrameRate: time 200 at 60 fps
        // gives 5 / 60, about 0.083, or about 12 steps.
        float alpha = (1f / (time / 1000f) ) / Application.targetFrameRate;

		while (true)
		{
            group.alpha -= alpha;

			if (group.alpha <= 0.0f)
			{
				break;
			}

			yield return new WaitForFixedUpdate();
		}
        
        // The group is removed after the fade and isWait is released, which lets NextLine finish;
        // NextLine deletes the glyphs afterwards.
        Destroy(group);
        Singleton<AdventureController>.Instance.ctrlData.isWait = false;
    }

    /// <summary>
    /// 一文ごとのスペースの長さを返す
    /// </summary>
    /// <returns></returns>
    private int SetSentenceCount()
    {
        // Measures the rest of the current line: from the character after the cursor up to the
        // next r or n tag, or the end of the text, adding the font size in effect for each printed
        // character.
        int next = Singleton<AdventureController>.Instance.ctrlData.ScenarioConut + 1;

        int count = 0;
        // Starts at the current FontSize; font_size tags change it for later characters.
        int fontSize = Singleton<AdventureController>.Instance.ctrlData.FontSize;

        bool isInOut = false;

        for (int i = next; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
        {
            if (isInOut)
            {
                break;
            }

            // 現在の文章位置が改行コードだった場合
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r' ||
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)8 || // Ucode BackSpace
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)0 || // Ucode NUL
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\t')      // Ucode HT tab
            {
                continue;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '/' &&
                     Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i + 1] == '/')
            {
                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
                    {
                        break;
                    }
                }
            }
            // 現在の文章位置が[かどうか確認する
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '[')
            {
                ++i;

                string tag = string.Empty;

                // 何かしらの変化を調べていく
                bool isSize = false;

                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                    {
                        // r or n ends the line being measured.
                        if (tag == "r" || tag == "n")
                        {
                            isInOut = true;
                            break;
                        }
                        else if (tag == "font_size")
                        {
                            // A bare font_size falls back to defaultFontSize, as in SetWordCount.
                            --i;
                            isSize = true;
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                    {
                        if (tag == "r" || tag == "n")
                        {
                            isInOut = true;
                            break;
                        }
                        else if (tag == "font_size")
                        {
                            ++i;
                            isSize = true;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // サイズはきっちり文字数をカウントしつつ御存知を制御
                    if (isSize)
                    {
                        int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                break;
                            }
                            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                            {
                                ++i;

                                string a = string.Empty;

                                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                {
                                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                    {
                                        --i;
                                        break;
                                    }

                                    a += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                }

                                // The value runs to ']', so size must be the last parameter;
                                // non-integer text throws.
                                size = int.Parse(a);
                            }
                        }

                        fontSize = size;
                        // Leaves the tag loop once the size has been taken.
                        break;
                    }

                    tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                }
            }
            else
            {
                // 現在の文章位置が文字
                for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '[')
                    {
                        ++i;
                        string tag = string.Empty;

                        for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']' ||
                                Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ',')
                            {
                                break;
                            }

                            tag += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                        }

                        // r or n inside the text ends the measurement.
                        if (tag == "r" || tag == "n")
                        {
                            isInOut = true;
                            break;
                        }
                        else if (tag == "font_size")
                        {
                            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                            {
                                --i;
                            }
                            else
                            {
                                ++i;
                            }

                            int size = Singleton<AdventureController>.Instance.ctrlData.defaultFontSize;

                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                                else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '=')
                                {
                                    ++i;

                                    string param = string.Empty;

                                    for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                                    {
                                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                        {
                                            --i;
                                            break;
                                        }

                                        param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i];
                                    }

                                    size = int.Parse(param);
                                }
                            }

                            fontSize = size;
                        }
                        else
                        {
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == ']')
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r' ||
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)8 || // Ucode BackSpace
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == (char)0 || // Ucode NUL
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\t')      // Ucode HT tab
                        {
                            continue;
                        }
                        else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '/' &&
                                 Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i + 1] == '/')
                        {
                            for (; i < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length; i++)
                            {
                                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\n' ||
                                    Singleton<AdventureController>.Instance.ctrlData.ScenarioText[i] == '\r')
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Two characters at 28, then a font_size of 40 and one more character,
                            // give 28 + 28 + 40 = 96.
                            count += fontSize;
                        }
                    }
                }
            }
        }

        // The sum is in layout units; CreateWord subtracts all of it or half of it to right-align
        // or centre the line.
        return count;
    }

    /// <summary>
    /// 1フレーム処理フラグ設定コマンド
    /// </summary>
    public void OneFrame()
    {
        // Same parameter scan as the other commands; the only key read is one_frame_flg.
        --Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }
            else if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string name = string.Empty;

                ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;

                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                    {
                        break;
                    }
                    else
                    {
                        name += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                        ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
                    }
                }

                switch (name)
                {
                    case "one_frame_flg":
                        // Only the value 1 turns isOneFrame on and any other value turns it off;
                        // without the key the flag keeps its previous value.
                        Singleton<AdventureController>.Instance.ctrlData.isOneFrame = Singleton<AdventureController>.Instance.GetInt() == 1;
                        break;
                    default:
                        break;
                }
            }

            ++Singleton<AdventureController>.Instance.ctrlData.ScenarioConut;
        }
    }
}
