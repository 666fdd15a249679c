/*
 * Provides string helpers for chat. They measure and cut text by display width, where a wide
 * character counts as 2 and others as 1, and insert separators every N width units. They also
 * classify quest labels and find "@@bbs@...@@" tokens in messages. GetBBSUrl decodes a token's
 * payload with a symmetric XOR scheme: base64 around UTF-8 bytes XORed against a keystream derived
 * from key. Encrypt and decrypt share one routine because XOR undoes itself.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class ChatString {

    private static string key = "CHAT_ENCRYPTION_KEY_PLACEHOLDER";

    public static bool IsChar2Byte(char c)
    {
        // A character counts as wide unless it is in 0x00–0x80, half-width katakana 0xFF61–0xFF9F
        // or 0xF8F0–0xF8F3; 'A' (0x41) gives false, 'あ' (0x3042) gives true.
        return (!(c >= 0x0000 && c < 0x0081) && //基本ラテン文字
               !(c >= 0xFF61 && c < 0xFFA0) && //半角カタカナ
               !(c >= 0xF8F0 && c < 0xF8F4));  //一部の互換用文字(半角カタカナの1byte文字),(ローマ数)
    }

	public static bool IsLastIsEm(this string self)
	{
		// Null or empty strings return false instead of reading an index.
		if (string.IsNullOrEmpty(self)) {
			return false;
		}
		return IsChar2Byte (self [self.Length - 1]);
	}

	public static bool CheckLastStr(this string self, char checkStr = '\n')
	{
		// An empty or null string counts as ending with checkStr.
		if (string.IsNullOrEmpty(self)) {
			return true;
		}
		if (self[self.Length - 1] == checkStr) {
			return true;
		}
		return false;
	}

	public static int GetEmNum(this string self)
	{
		int count = 0;
		// Counts wide characters only; a null self throws at self.Length.
		for (int i = 0; i < self.Length; i++)
		{
			if (IsChar2Byte (self [i])) {
				count++;
			}
		}
		return count;
	}

	public static string InsertStr(this string self, string invStr, int interval, char omitChar = ' ')
	{
		string newStr = self;

		if (interval <= 0)
		{
			return newStr;
		}

        int cnt = 0;
		int pre = 0;
		// Moves left to right, skips omitChar without counting it, and adds 1 or 2 per character.
		// At interval or more, inserts invStr after the character unless it is the last one.
		// Example "あいう", "\n", interval 4: あ=2, い=4, giving "あい\nう"; then "\n"=1 and う=3, so
		// nothing more is inserted.
		for (int i = 0; i < newStr.Length; i++) {
			if (newStr [i] == omitChar) {
				continue;
			}

			pre++;

			// 全角の場合
			if (IsChar2Byte (newStr [i])) {
				pre++;
			}

			if (pre >= interval) {
				if (newStr.Length > (i + 1)) {
					cnt++;

					newStr = newStr.Insert (i + 1, invStr);
					pre = 0;    
				}
			}
		}

		return newStr;
	}

	public static string InsertStrRight(this string self, string invStr, int interval, char omitChar = ' ')
	{
		string newStr = self;

		if (interval <= 0)
		{
			return newStr;
		}

        int cnt = 0;
		int pre = 0;

		// Moves right to left and inserts before the counted character, which leaves indexes to
		// its left valid. Example "1234567", ",", 3 gives "1234,567" and then "1,234,567"; nothing
		// is inserted at index 0.
		for (int i = newStr.Length-1; i >= 0; i--) {
			if (newStr [i] == omitChar) {
				continue;
			}

			pre++;

			// 全角の場合
			if (IsChar2Byte (newStr [i])) {
				pre++;
			}

			if (pre >= interval) {
				if (i > 0) {
					cnt++;

					newStr = newStr.Insert (i, invStr);
					pre = 0;    
				}
			}
		}

		return newStr;
	}

    public static int GetByteCount(this string self)
    {
        int cnt = 0;
        // Sums display widths, for example "aあ" gives 3.
        for (int i = 0; i < self.Length; i++)
        {
            if (IsChar2Byte (self[i]))
            {
                ++cnt;
            }
			++cnt;
        }
        
        return cnt;
    }

    public static string SubstringInByte(this string self, int byteCount)
    {
        string str = string.Empty;

        var ss = self.ToCharArray ();
        int num = 0;

        // Stops before the first character that would push the width past byteCount, so a wide
        // character is dropped rather than split; "aあb" with 2 gives "a".
        for (int i = 0; i < ss.Length; i++)
        {
            char s = ss [i];
            if (IsChar2Byte (s))
            {
                ++num;
            }
			++num;

			if (num > byteCount) {
				break;
			}

			str += s;
        }
        
        return str;
    }

	public static string SafeSubstringInByte(this string self, int byteCount)
	{
        // The string is only cut when byteCount is smaller than its total width; otherwise it is
        // returned unchanged.
        if (byteCount < self.GetByteCount()) {
            return self.SubstringInByte (byteCount);
        } else {
            return self;
        }
	}

	public static string SubstringLength(this string self, int Length)
	{
		string ss = string.Empty;

		// Returns up to Length leading characters; a Length of 0 or less gives an empty string.
		for (int i = 0; i < Length; i++) {

            if (i >= self.Length) {
                break;
            }
			ss += self[i];
		}
			
		return ss;
	}

    public static string GetBBSQuestType(BBSQuestData bbsData)
    {    
        string _info = string.Empty;

        // Free battles get no label, and quest types not listed in the switch also return empty.
        if(bbsData.isFreeBattle){
            return string.Empty;
        }

        switch (bbsData.questType)
        {
            case GameDataManager.QuestType.QUEST:
                _info = "ストーリー";
                break;
            case GameDataManager.QuestType.BATTLESTEP:
                _info = "バトルステップ";
                break;
            case GameDataManager.QuestType.MULTIQUEST:
                _info = "マルチ";
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                if (bbsData.eventType == GameDataManager.EventType.Raid)
                {
                    _info = "レイドボス";
                }
                else if (bbsData.eventType == GameDataManager.EventType.GuildRaid)
                {
                    _info = "次元の門";
                }
                else
                {
                    _info = "イベント";
                }
                break;
            case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                _info = "イベント";
                break;
        }

        return _info;        
    }

    public static string GetExchangeBBSUrl(string message)
    {
        string _message = message;

        while (true)
        {
            // The pattern is non-greedy and Singleline, so each token ends at the nearest "@@"
            // even across newlines. Replace swaps every copy of the matched text for one
            // backslash, and the loop runs until none are left.
            string regexPattern = "@@bbs@.*?@@";
            Regex reg = new Regex(regexPattern, RegexOptions.Singleline);
            Match match = reg.Match( _message );
            if (!match.Success) {
                break;
            }

            _message = _message.Replace( match.Value, "\\" );
        }

        return _message;
    }

    ////正規表現でURLのみの拾い出しをする
    public static List<string> GetExceptBBSUrl(string message)
    {
        List<string> _message = new List<string>();

        // Returns every token in order, markers included, or an empty list.
        string regexPattern = "@@bbs@.*?@@";
        Regex reg = new Regex(regexPattern, RegexOptions.Singleline);
        Match match = reg.Match( message );
        if (!match.Success) {
            return _message;
        }
        _message.Add( match.Value );
        while (true)
        {
            match = match.NextMatch ();
            if (!match.Success) {
                break;
            }
            _message.Add( match.Value );
        }

        return _message;
    }

    ////正規表現でURLのみの拾い出しをする
    public static string GetBBSUrl(string message)
    {
        string regexPattern = "@@bbs@.*?@@";
        Regex reg = new Regex(regexPattern, RegexOptions.Singleline);
        Match match = reg.Match( message );
        if (!match.Success) {
            return string.Empty;
        }

        // "@@bbs@X@@" becomes "bbs@X", and splitting on '@' puts the payload at index 1.
        string returnData = match.Value.Replace("@@bbs@", "bbs@");
        returnData = returnData.Replace("@@", string.Empty);

        ////ここから解析
        string[] devideData = returnData.Split('@');

        if (devideData.Length < 2) {
            return string.Empty;
        }
        string dycData = string.Empty;

        try
        {
            // Bad base64 makes FromBase64String throw, and the catch turns that into an empty
            // result.
            dycData = ChatString.EasyDecryptString(devideData[1]);
        }
        catch
        {
            return string.Empty;
        }

        string messageVal = string.Empty;
        string[] fld = dycData.Split('&');
        for (int i = 0; i < fld.Length; i++)
        {
            // Takes the text between the first and second '=' of each '&' field and joins these
            // with commas. Fields without '=' are dropped.
            string[] tmp = fld[i].Split('=');
            if (tmp.Length > 1)
            {
                messageVal += i != 0 ? "," + tmp[1] : tmp[1];
            }
        }

        //ちゃんと正しい形式か確認
        string[] checkValue = messageVal.Split(',');
        // Exactly seven values are required; any other count gives an empty string.
        if (checkValue.Length != 7) {
            return string.Empty;
        }

        return messageVal;
    }

    /// <summary>
    ///  暗号化テスト
    /// </summary>
    public static string EasyEncryptString(string sourceString)
    {
        byte[] src = System.Text.Encoding.UTF8.GetBytes(sourceString);
        byte[] enc = encode(src, key);
        string dest = System.Convert.ToBase64String(enc);
        return dest;
    }

    /// <summary>
    /// 暗号化テスト 
    /// </summary>
    public static string EasyDecryptString(string sourceString)
    {
        byte[] src = System.Convert.FromBase64String(sourceString);
        byte[] dec = decode(src, key);
        string dest = System.Text.Encoding.UTF8.GetString(dec);
        return dest;
    }

    // 暗号化する 
    static byte[] encode(byte[] src, string key)
    {
        byte[] salt = new byte[0];
        byte[] enc = new byte[src.Length];
        // Builds the keystream by repeatedly base64-encoding the previous salt and appending key
        // until it is at least as long as the input. The result depends only on key and the
        // length, so the same input always encrypts to the same output.
        while (salt.Length < src.Length)
        {
            salt = System.Text.Encoding.UTF8.GetBytes(System.Convert.ToBase64String(salt) + key);
        }
        for (int i = 0; i < src.Length; i++)
        {
            enc[i] = (byte)(src[i] ^ salt[i]);
        }
        return enc;
    }

    // 複合する 
    static byte[] decode(byte[] src, string key)
    {
        // Applying the same XOR keystream again restores the original bytes.
        return encode(src, key);
    }
}
