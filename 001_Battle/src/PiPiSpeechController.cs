/*
 * Picks a lobby line for a fairy character and starts a matching voice, keeping the playback
 * handle in nowPlayBack. GetSpeech scans raid events to choose one of three weight tables: raid
 * open, raid announced, or normal. Choose makes a weighted random pick; index 0 defers to
 * GetCurrentTimeZone, which returns a time-of-day slot and plays a time-band voice, while other
 * indices play a fixed voice and return the line at that index. Indices 1 to 11 carry the same
 * lines and voices in all modes, which differ only in weights and index 12.
 */
using CriWare;
using UnityEngine;
using System.Collections.Generic;

public class PiPiSpeechController : Singleton<PiPiSpeechController>
{
	/// <summary>
	/// Bounds are seconds since midnight, compared with the hour times 3600: 3600 is 1:00, 18000 is
	/// 5:00, 39600 is 11:00 and 61200 is 17:00; each band includes its start and excludes its end,
	/// and Night covers whatever remains, 17:00 to 1:00.
	/// </summary>
	private const int LateAtNightStart = 3600;
    private const int LateAtNightEnd = 18000;
    private const int MorningStart = 18000;
    private const int MorningEnd = 39600;
    private const int LounchStart = 39600;
    private const int LounchEnd = 61200;
    private const int NightStart = 61200;
    private const int NightEnd = 3600;

    /// <summary>
    /// Overwritten by every voice this class starts, including the time-band voice started inside
    /// GetCurrentTimeZone, so it holds only the latest playback.
    /// </summary>
    public CriAtomExPlayback nowPlayBack;
    public bool isFirst = true;

    
    // 時間帯ごとのキャラのセリフリスト
    List<string> TimeZoneSpeechList = new List<string>(){
        "う～ん…ノルマがぁ…ノルマがぁ…\nはっ！夢っ！",
        "ふぅあ～～あれ？\nもう朝ですか～？まだ眠いですぅ～～",
        "おっ昼～おっ昼～！えっ！？\n妖精だってお腹は空きます！",
        "スリーサイズは良い値段に…わっ！\nロランさん！えっ？い、いえ！\nお風呂に情報収集なんて\nいきませんよっ！！",
    };

    // 通常時の抽選確率リスト
    int[] NormalProbabilities = new int[] { 15, 8, 8, 8, 8, 8, 8, 5, 8, 8, 8, 8 };
    // 通常時のセリフリスト
    List<string> NormalSpeechList = new List<string>(){
        "",
        "あっ！ロランさん！いらっしゃいませー\n今日はどんな依頼をご希望ですか？",
        "みなさんのおかげで、今月も成績が\nいい感じです！",
        "小さい身体は何かと役立つんですよ～\nえへへへ",
        "いらっしゃいませ！\nどの依頼を受けてくれるんですかー？\nやっぱり止めたはダメですよ？",
        "あ、来てくれたんですね！\n早速依頼を選んでくださいね！\n期待してまーす！",
        "難しい依頼でも、\n力を合わせて頑張ってくださいね！\n私のノルマの為に応援してまーす！",
        "強敵の依頼がきてますよー！\n革命軍の力を合わせて\n頑張ってくださーい！\n…おやおや？まさかまさか、\nビビってたりしないですよねー？",
        "難しい依頼もありますから、\n充分注意してくださいね！\n怪我くらいなら別にいいですけど、\n帰ってこないのはダメですよ！",
        "えーっと今月のノルマはあと…\nうん…これくらい用意すれば…\n\nあ！いらっしゃいませ！\nどの依頼を受けますか！？",
        "今のランクで満足してないですよね？\nランクが上がれば、\nより難しい依頼に挑戦できるように\nなりますよ！",
        "今特別な依頼が来てますよ！\nこの期間しか受ける事が出来ない\n依頼です！\nほーら、さっさと準備して下さーい！",
    };

    // 強敵告知バナー出現時の抽選確率リスト
    int[] RaidHeraldProbabilities = new int[] { 5, 8, 8, 8, 8, 8, 8, 5, 8, 8, 8, 8, 10 };
    // 強敵告知バナー出現時のセリフリスト
    List<string> RaidHeraldSpeechList = new List<string>(){
        "",
        "あっ！ロランさん！いらっしゃいませー\n今日はどんな依頼をご希望ですか？",
        "みなさんのおかげで、今月も成績が\nいい感じです！",
        "小さい身体は何かと役立つんですよ～\nえへへへ",
        "いらっしゃいませ！\nどの依頼を受けてくれるんですかー？\nやっぱり止めたはダメですよ？",
        "あ、来てくれたんですね！\n早速依頼を選んでくださいね！\n期待してまーす！",
        "難しい依頼でも、\n力を合わせて頑張ってくださいね！\n私のノルマの為に応援してまーす！",
        "強敵の依頼がきてますよー！\n革命軍の力を合わせて\n頑張ってくださーい！\n…おやおや？まさかまさか、\nビビってたりしないですよねー？",
        "難しい依頼もありますから、\n充分注意してくださいね！\n怪我くらいなら別にいいですけど、\n帰ってこないのはダメですよ！",
        "えーっと今月のノルマはあと…\nうん…これくらい用意すれば…\n\nあ！いらっしゃいませ！\nどの依頼を受けますか！？",
        "今のランクで満足してないですよね？\nランクが上がれば、\nより難しい依頼に挑戦できるように\nなりますよ！",
        "今特別な依頼が来てますよ！\nこの期間しか受ける事が出来ない\n依頼です！\nほーら、さっさと準備して下さーい！",
        "すごい敵が接近してる情報が\n入りました！\nもうすぐ来るみたいですよ！",
    };

    // 強敵本戦バナー出現時の抽選確率リスト
    int[] RaidAppearanceProbabilities = new int[] { 5, 8, 8, 8, 8, 8, 8, 5, 7, 5, 5, 5, 20 };
    // 強敵本戦バナー出現時のセリフリスト
    List<string> RaidAppearanceSpeechList = new List<string>(){
        "",
        "あっ！ロランさん！いらっしゃいませー\n今日はどんな依頼をご希望ですか？",
        "みなさんのおかげで、今月も成績が\nいい感じです！",
        "小さい身体は何かと役立つんですよ～\nえへへへ",
        "いらっしゃいませ！\nどの依頼を受けてくれるんですかー？\nやっぱり止めたはダメですよ？",
        "あ、来てくれたんですね！\n早速依頼を選んでくださいね！\n期待してまーす！",
        "難しい依頼でも、\n力を合わせて頑張ってくださいね！\n私のノルマの為に応援してまーす！",
        "強敵の依頼がきてますよー！\n革命軍の力を合わせて\n頑張ってくださーい！\n…おやおや？まさかまさか、\nビビってたりしないですよねー？",
        "難しい依頼もありますから、\n充分注意してくださいね！\n怪我くらいなら別にいいですけど、\n帰ってこないのはダメですよ！",
        "えーっと今月のノルマはあと…\nうん…これくらい用意すれば…\n\nあ！いらっしゃいませ！\nどの依頼を受けますか！？",
        "今のランクで満足してないですよね？\nランクが上がれば、\nより難しい依頼に挑戦できるように\nなりますよ！",
        "今特別な依頼が来てますよ！\nこの期間しか受ける事が出来ない\n依頼です！\nほーら、さっさと準備して下さーい！",
        "強敵が来ましたよ！\n挑むかどうかは、\nリーダーが決めてください！",
    };

    /// <summary>
    /// Lines and weights are paired by index: normal mode has 12 weights over 12 lines, the raid
    /// modes 13 over 13, and each weight array sums to 100, so a weight reads as a percent chance,
    /// such as 15 for the time-of-day line in normal mode against 5 in raid modes.
    /// </summary>
    public string GetSpeech()
    {
        // 本戦開催中か
        bool isOpen = false;
        // 告知の強敵が存在するか
        bool isHarald = false;


        // 本戦開催中か
        foreach (var item in Singleton<GameDataManager>.Instance.eventData.raidEventData)
        {
            // 開催中の強敵イベントが存在するかチェック
            if (EventTimeManager.CheckRaidEventTime(item.Value.id, GameDataManager.EventType.Raid))
            {
                // 開催中か
                if (EventTimeManager.CheckEventTime(item.Value.id, GameDataManager.EventType.Raid))
                {
                    // A raid counts as open only when both time checks pass, and the scan stops at
                    // the first such raid.
                    isOpen = true;
                    break;
                }
                // 告知中か
                else if(EventTimeManager.GetHaraldEventType(item.Value.id) == GameDataManager.EventType.Raid)
                {
                    // An announced raid is within raid time but not open, with herald type Raid;
                    // since the scan stops at the first open or announced raid, a later open raid
                    // goes unseen once an earlier one is announced.
                    isHarald = true;
                    break;
                }
            }
        }


        // 強敵本戦開催中なら強敵本戦バナー時のセリフリストから抽選
        if (isOpen)
        {
            // 抽選結果
            int idx = Choose(RaidAppearanceProbabilities);

            // In the open draw index 12 has weight 20, the largest in any table, and plays the
            // RaidAppear voice.
            switch (idx)
            {
                // TimeZoneSpeechList is indexed by the TimeZone value, so its four lines must stay
                // in LateAtNight, Morning, Lounch, Night order.
                case 0: // 時間帯ごとのセリフからセリフを返す
                    return TimeZoneSpeechList[(int)GetCurrentTimeZone()];
                case 1:
                    // Indices 1 to 3 use the EtcVoice greetings and 4 to 11 named 2D voice cues;
                    // the same mapping repeats in all three switches, so a change to one line must
                    // be made in each.
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting1);
                    return RaidAppearanceSpeechList[idx];
                case 2:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting2);
                    return RaidAppearanceSpeechList[idx];
                case 3:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting3);
                    return RaidAppearanceSpeechList[idx];
                case 4:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_19", "uv0143_bt_19");
                    return RaidAppearanceSpeechList[idx];
                case 5:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_20", "uv0143_bt_20");
                    return RaidAppearanceSpeechList[idx];
                case 6:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_21", "uv0143_bt_21");
                    return RaidAppearanceSpeechList[idx];
                case 7:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_22", "uv0143_bt_22");
                    return RaidAppearanceSpeechList[idx];
                case 8:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_23", "uv0143_bt_23");
                    return RaidAppearanceSpeechList[idx];
                case 9:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_24", "uv0143_bt_24");
                    return RaidAppearanceSpeechList[idx];
                case 10:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_25", "uv0143_bt_25");
                    return RaidAppearanceSpeechList[idx];
                case 11:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_26", "uv0143_bt_26");
                    return RaidAppearanceSpeechList[idx];
                case 12:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.RaidAppear);
                    return RaidAppearanceSpeechList[idx];
                // Choose returns only 0 to 12 for this 13-entry array, so this branch, which
                // returns the line with no voice, is reached only if weights and lists grow
                // without a new case.
                default:
                    return RaidAppearanceSpeechList[idx];
            }    
        }
        // 強敵告知中なら強敵告知バナー時のセリフリストから抽選
        else if(isHarald)
        {
            // 抽選結果
            int idx = Choose(RaidHeraldProbabilities);

            // The announcement draw matches the open draw except for its weights and index 12,
            // which plays RaidAnnounce with weight 10.
            switch (idx)
            {
                case 0: // 時間帯ごとのセリフからセリフを返す
                    return TimeZoneSpeechList[(int)GetCurrentTimeZone()];
                case 1:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting1);
                    return RaidHeraldSpeechList[idx];
                case 2:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting2);
                    return RaidHeraldSpeechList[idx];
                case 3:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting3);
                    return RaidHeraldSpeechList[idx];
                case 4:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_19", "uv0143_bt_19");
                    return RaidHeraldSpeechList[idx];
                case 5:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_20", "uv0143_bt_20");
                    return RaidHeraldSpeechList[idx];
                case 6:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_21", "uv0143_bt_21");
                    return RaidHeraldSpeechList[idx];
                case 7:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_22", "uv0143_bt_22");
                    return RaidHeraldSpeechList[idx];
                case 8:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_23", "uv0143_bt_23");
                    return RaidHeraldSpeechList[idx];
                case 9:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_24", "uv0143_bt_24");
                    return RaidHeraldSpeechList[idx];
                case 10:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_25", "uv0143_bt_25");
                    return RaidHeraldSpeechList[idx];
                case 11:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_26", "uv0143_bt_26");
                    return RaidHeraldSpeechList[idx];
                case 12:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.RaidAnnounce);
                    return RaidHeraldSpeechList[idx];
                default:
                    return RaidHeraldSpeechList[idx];
            }
        }

        // 通常時抽選
        {
            // 抽選結果
            int idx = Choose(NormalProbabilities);

            // The normal weights have 12 entries, so indices run 0 to 11 and there is no raid line
            // at 12.
            switch (idx)
            {
                case 0: // 時間帯ごとのセリフからセリフを返す
                    return TimeZoneSpeechList[(int)GetCurrentTimeZone()];
                case 1:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting1);
                    return NormalSpeechList[idx];
                case 2:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting2);
                    return NormalSpeechList[idx];
                case 3:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.Greeting3);
                    return NormalSpeechList[idx];
                case 4:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_19", "uv0143_bt_19");
                    return NormalSpeechList[idx];
                case 5:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_20", "uv0143_bt_20");
                    return NormalSpeechList[idx];
                case 6:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_21", "uv0143_bt_21");
                    return NormalSpeechList[idx];
                case 7:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_22", "uv0143_bt_22");
                    return NormalSpeechList[idx];
                case 8:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_23", "uv0143_bt_23");
                    return NormalSpeechList[idx];
                case 9:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_24", "uv0143_bt_24");
                    return NormalSpeechList[idx];
                case 10:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_25", "uv0143_bt_25");
                    return NormalSpeechList[idx];
                case 11:
                    nowPlayBack = Singleton<CriSoundManager>.Instance.PlayVoice2D("uv0143_bt_26", "uv0143_bt_26");
                    return NormalSpeechList[idx];
                default:
                    return NormalSpeechList[idx];
            }
        }
        
    }

    /// <summary>
    /// 抽選
    /// </summary>
    /// <param name="probs">抽選確率リスト</param>
    /// <returns>抽選結果</returns>
    private int Choose(int[] probs)
    {
        // Weights need not sum to 100, because the draw below is scaled by this total.
        int total = 0;

        foreach (int elem in probs)
        {
            total += elem;
        }

        // Random.value lies in 0 to 1 inclusive, so randomPoint lies between 0 and total.
        float randomPoint = Random.value * total;

        for (int i = 0; i < probs.Length; i++)
        {
            // Subtracts each weight until the remaining point falls inside a slot: with normal
            // weights and Random.value 0.2, the point 20 passes slot 0 (15) leaving 5, which is
            // below 8, so index 1 is returned.
            if (randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }
        // Reached when the point equals the total, as when Random.value is exactly 1, giving the
        // last index; an empty array has total 0 and returns -1.
        return probs.Length - 1;
    }

    // 時間帯
    private enum TimeZone
    {
        /// <summary>
        /// Values 0 to 3 double as indices into TimeZoneSpeechList.
        /// </summary>
        LateAtNight = 0,    //深夜
        Morning,             //朝
        Lounch,              //昼
        Night,               //夜
    }

    private TimeZone GetCurrentTimeZone()
    {
        System.DateTime systime = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
        // Only the hour counts: 4:59 gives 14400 and falls in LateAtNight, 5:00 gives 18000 and
        // falls in Morning, and 0:30 gives 0, which no band covers, so it becomes Night.
        int sec = systime.Hour * 60 * 60;

        // Each band plays its own Startup voice before returning, so every call starts a voice
        // even though the result only selects a line.
        if (LateAtNightEnd > sec && LateAtNightStart <= sec)
        {
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.StartupMidNight);
            return TimeZone.LateAtNight;
        }
        else if (MorningEnd > sec && MorningStart <= sec)
        {
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.StartupMorning);
            return TimeZone.Morning;
        }
        else if (LounchEnd > sec && LounchStart <= sec)
        {
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.StartupNoon);
            return TimeZone.Lounch;
        }
        else
        {
            nowPlayBack = Singleton<CriSoundManager>.Instance.PlayEtcVoice(143, CriSoundModel.EtcVoice.StartupNight);
            return TimeZone.Night;
        }
    }
}
