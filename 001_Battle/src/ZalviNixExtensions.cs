/*
 * String and value helpers, mostly extension methods, built on string operations, StringBuilder
 * and Convert. They cover full-width digit conversion, 1-based Left, Mid and Right slicing, a
 * byte-based UTF-8 slice and a brute-force substring search. They also handle numeric parsing,
 * minute and second formatting, line and length checks, and trimming of InputField_Fix text. The
 * rest render Japanese numerals, convert LitJson data and dispose of a WWW on a pool thread. Only
 * the digit table is shared state.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 全角半角などの変換用のクラス
/// </summary>
public static class ZalviNixExtensions
{
    /// <summary>
    /// 全角→半角のための変換テーブル
    /// </summary>
    private static Dictionary<char, char> convertionTable = new Dictionary<char, char>
    {
        { '１', '1' },
        { '２', '2' },
        { '３', '3' },
        { '４', '4' },
        { '５', '5' },
        { '６', '6' },
        { '７', '7' },
        { '８', '8' },
        { '９', '9' },
        { '０', '0' }
    };
    #region String関連

    /// <summary>
    /// 全角→半角変換
    /// </summary>
    /// <param name="originalString">もともとの文字列</param>
    /// <returns>変換された文字列</returns>
    public static string ConvertToHankaku(this string originalString)
    {
        var resultSb = new StringBuilder();

        for (var i = 0; i < originalString.Length; i++) {
            var tempChar = originalString[i];

            char resultChar;
            // Characters missing from the table, full-width letters included, are copied
            // unchanged; e.g. "１２a" becomes "12a".
            if (convertionTable.TryGetValue(tempChar, out resultChar)) {
                resultSb.Append(resultChar);
            } else {
                resultSb.Append(tempChar);
            }
        }

        return resultSb.ToString();
    }
	
    /// <summary>
    /// (Arg)文字列の左端から指定された分の長さの文字列を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="length">取得したい文字数</param>
    /// <returns>指定された文字数に分割した前方文字列</returns>
    public static string Left(this string self, int length)
    {
        // A length beyond the string returns it whole; a negative length makes Substring throw.
        if (length <= self.Length)
            return self.Substring(0, length);
        else return self;
    }
    /// <summary>
    /// (Arg)文字列に指定された開始位置から、指定された分の長さの文字列を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="start">取得を開始したい位置</param>
    /// <returns>開始位置から指定された文字数の部分文字列</returns>
    public static string Mid(this string self, int start)
    {
        // start is 1-based: Mid("abcde", 2) gives "bcde", a start of Length + 1 gives an empty
        // string, and a start of 0 makes Substring throw.
        if (start <= self.Length)
            return self.Substring(start - 1);
        else return string.Empty;
    }

    public static string MidUtf8Byte(this string self, int iStart, int byteSize)
    {
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
        var bytes = enc.GetBytes(self);

        // Start (from 0) and size count bytes, not characters, so a cut through a multi-byte
        // character gives a replacement character. A size running past the end is clipped to the
        // tail, and a start past the end gives an empty string, as in Mid.
        if (iStart + byteSize <= bytes.Length)
            return enc.GetString(bytes, iStart, byteSize);
        else return iStart < bytes.Length ? enc.GetString(bytes, iStart, bytes.Length - iStart) : string.Empty;
}

    /// <summary>
    /// (Arg)文字列に指定された開始位置から、指定された分の長さの文字列を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="start">取得を開始したい位置</param>
    /// <param name="length">取得したい文字数</param>
    /// <returns>開始位置から指定された文字数の部分文字列</returns>
    public static string Mid(this string self, int start, int length)
    {
        if (start <= self.Length)
        {
            // e.g. "abcde" with start 2 and length 3: 2 + 3 - 1 = 4 fits, giving "bcd". Length 10
            // does not fit, so the tail "bcde" is returned.
            if (start + length - 1 <= self.Length)
            {
                return self.Substring(start - 1, length);
            }
            else
            {
                return self.Substring(start - 1);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 文字列の右端から指定された文字数分の文字を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="length">取得したい文字数</param>
    /// <returns>終端から指定された文字数の部分文字列</returns>
    public static string Right(this string self, int length)
    {
        // Takes the last length characters; a longer length returns the whole string.
        if (length <= self.Length)
            return self.Substring(self.Length - length);
        else return self;
    }
    /// <summary>
    /// 文字列の最初の１文字を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <returns>文字列</returns>
    public static string First(this string self)
    {
        return Left(self, 1);
    }
    /// <summary>
    /// 文字列の最後の1文字を返却する
    /// </summary>
    /// <param name="self">文字列</param>
    /// <returns>文字列</returns>
    public static string End(this string self)
    {
        return Right(self, 1);
    }

    /// <summary>
    /// 桁数を指定数字をString型に変換
    /// </summary>
    /// <param name="value">数値</param>
    /// <param name="length">桁数</param>
    /// <returns>文字列</returns>
    public static string Complete(this int value, int length)
    {
        // The D format pads with leading zeros to at least length digits and never truncates; e.g.
        // 7 with 2 gives "07", and 123 with 2 gives "123".
        return string.Format("{0:D" + length + "}", value);
    }

    /// <summary>
    /// 文字列の連結
    /// </summary>
    /// <param name="values">文字列</param>
    /// <returns>文字列</returns>
    public static string Composite(params string[] values)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < values.Length; i++)
            sb.Append(values[i]);
        return sb.ToString();
    }

    /// <summary>
    /// 文字列が含まれているかを返却
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="value">存在を確認する文字列</param>
    /// <returns>含まれていたらtrue、含まれていなかったらfalse</returns>
    public static bool HasString(this string self, string value)
    {
        // An empty value always counts as contained, since the search returns 0 for it.
        return 0 <= self.IndexOfBruteForce(value);
    }

    /// <summary>
    /// 文字列を検索し、合致する位置を返す
    /// </summary>
    /// <param name="self">文字列</param>
    /// <param name="value">存在を確認する文字列</param>
    /// <return>合致した場合、位置が返却される</return>
    public static int IndexOfBruteForce(this string self, string value)
    {
        if (self == null) throw new ArgumentNullException("self");
        if (value == null) throw new ArgumentNullException("value");

        //空文字が渡されたら、必ずIndex==0
        if (value == string.Empty) return 0;

        // i stops at the last start where value still fits, so a value longer than self skips the
        // loop and gives -1. Characters are compared one by one, with no culture rules.
        for (int i = 0; i <= self.Length - value.Length; i++)
        {
            bool isMatch = true;
            for (int j = 0; j < value.Length; j++)
            {
                if (self[i + j] != value[j])
                {
                    isMatch = false;
                    break;
                }
            }
            if (isMatch)
                return i;
        }

        return -1;
    }
    #endregion

    #region Value変換関連

    /// <summary>
    /// 文字列をInt型に変換
    /// </summary>
    public static int ToInt32(this string self)
    {
        // Convert parses with the current culture: a null string gives 0, and text that is not a
        // number throws.
        return Convert.ToInt32(self);
    }
    /// <summary>
    /// 文字列をUInt型に変換
    /// </summary>
    public static uint ToUInt32(this string self)
    {
        return Convert.ToUInt32(self);
    }
    /// <summary>
    /// 文字列をFloat型に変換
    /// </summary>
    public static float ToSingle(this string self)
    {
        return Convert.ToSingle(self);
    }
    public static float ToSingle(this double self)
    {
        return (float)self;
    }
    /// <summary>
    /// 文字列をカンマで区切る
    /// </summary>
    public static string[] GetArgs(this string arg)
    {
        // Splits on every comma with no trimming, so "a,,b" gives three parts, the middle one
        // empty.
        return arg.Split(',');
    }
    /// <summary>
    /// 時間から文字列へ変換( 99:99 )
    /// </summary>
    /// <param name="time">秒単位の時間</param>
    /// <returns>99:99（分：秒）</returns>
    public static string GetDigitalTime(this int time)
    {
        // e.g. 125 seconds gives 2 and 5, shown as "02:05". Minutes are not capped, so 6000 gives
        // "100:00".
        var minute = (time >= 60) ? (time / 60) : 0;
        var second = (time >= 60) ? (time % 60) : time;
        return Complete(minute, 2).ToString() + ":" + Complete(second, 2).ToString();
    }
    /// <summary>
    /// 文字列の改行と文字数制限チェック
    /// </summary>
    /// <returns>制限内ならtrue</returns>
    public static bool IsTextConfig(string text, int strMax, int newLineMax)
    {
        // Empty text passes at once. Newlines are added back to strMax, so they do not count
        // toward the length; e.g. five characters including one newline pass a strMax of 4. A
        // newLineMax of 0 turns off the line test; otherwise at most newLineMax - 1 newlines, that
        // is newLineMax lines, are allowed.
        if (text.Length <= 0)
            return true;

        // 文字数
        if (text.Length > (strMax + (text.Length - text.Replace("\n", string.Empty).Length) ) )
            return false;

        // 改行数
        if (newLineMax != 0
            && text.Length - (text.Replace("\n", string.Empty).Length) > newLineMax - 1)
            return false;

        return true;
    }
	/// <summary>
    /// 文字列の改行と文字数制限チェック
    /// </summary>
    /// <returns>制限内ならtrue</returns>
    public static bool IsTextConfigOneLine(string text, int strMax, int newLineMax)
    {
        if (text.Length <= 0)
            return true;

        // 改行数
        if (newLineMax != 0 && text.Length - (text.Replace("\n", string.Empty).Length) > newLineMax - 1)
		{
            return false;
		}

		List<string> list  = new List<string>();

		string str = string.Empty;
		// Each line is added to the list, the last one too when it has no trailing newline, so
		// every line is length-checked.
		for( int i = 0 ; i < text.Length ; ++i )
		{
			str += text[i];
			if( text[i] == '\n' )
			{
				list.Add(str);
				str = string.Empty;
			}
		}
		list.Add(str);
		
		// Each line must be at most strMax long, its trailing newline not counted; e.g. strMax 3
		// passes "abc" plus a newline and "de", but fails a four-letter line.
		for( int i = 0 ; i < list.Count ; ++i )
		{
			// 文字数
			if (list[i].Length > (strMax + (list[i].Length - list[i].Replace("\n", string.Empty).Length) ) )
	            return false;
		}

        return true;
    }
    /// <summary>
    /// InputfieldのText数制限
    /// </summary>
    /// <param name="IFF">対象の入力フィールド</param>
    /// <param name="strMax">１行の最大文字数</param>
    /// <param name="newLineMax">改行の最大数</param>
    /// <returns>制限後の文字列</returns>
    public static string GetTextConfig(this InputField_Fix IFF, int strMax, int newLineMax, string prevText)
    {
        // Rewrites the field to at most newLineMax lines of strMax characters. It returns a copy
        // with a newline inserted wherever a line was wrapped, while the field itself keeps no
        // inserted newlines.
        string text = IFF.text;
        if (text.Length <= 0)
        {
            // 空文字の場合
            return string.Empty;
        }

		// 改行数	\n
        int iNowLine = text.Length - (text.Replace("\n", string.Empty).Length);
		
        List<string> lList = new List<string>();
        string curText = string.Empty;
        string repText = string.Empty;
		
        // Walks the text, building lines in lList and the kept characters in repText. It stops
        // once newLineMax lines exist, so everything after that point is dropped.
        for (int i = 0; i < text.Length; i++)
        {
            bool ba = false;
            string z = curText;
            curText += text[i];
            // A typed newline on the last allowed line ends that line without the newline, and the
            // newline is left out of repText.
            if (text[i] == '\n')
            {
                //　改行設定
                if (lList.Count == (newLineMax - 1))
                {
                    // 改行数オーバー
                    lList.Add(z);
                }
                else
                {
					// 改行数内
                    lList.Add(curText);
                    repText += text[i];
                }
                curText = string.Empty;
            }
            else
            {
                //　文字数設定
                if (curText.Length == strMax)
                {
                    // A full line gets a wrap newline only if more text follows and this is not
                    // the last allowed line; e.g. strMax 3, newLineMax 2 and "abcdef" return abc,
                    // newline, def, while the field keeps "abcdef".
                    if (i != text.Length - 1
                        && lList.Count < (newLineMax - 1))
                    {
                        // When the user's own newline comes right after, ba makes the loop take it
                        // into repText and skip it, so the wrap and that newline give one break,
                        // not two.
                        if (text[i + 1] == '\n')
                        {
                            ba = true;
                        }
                        curText += "\n";
                    }
                    lList.Add(curText);
                    curText = string.Empty;
                    repText += text[i];
                }
                else
                {
                    repText += text[i];
                }
            }

            // Once newLineMax lines are stored the loop ends and the rest is dropped; e.g.
            // "abcdefg" with strMax 3 and newLineMax 2 keeps "abcdef".
            if (lList.Count >= newLineMax)
            {
                break;
            }
            else if (ba)
            {
                i++;
                repText += text[i];
            }
        }

        // A partly filled last line is kept.
        if(curText != string.Empty)
            lList.Add(curText);
            
        curText = string.Empty;
        for (int i = 0; i < lList.Count; i++)
        {
            if (i >= newLineMax)
            {
                break;
            }
            curText += lList[i];
        }

        IFF.text = repText;
        IFF.textComponent.text = repText;

        return curText;
    }

    /// <summary>
    /// 数値を日本語の文章に変換する(1000000000000 > 一兆)
    /// </summary>
    /// <param name="number">日本語に変換したい数字本体</param>
    /// <returns>変換された日本語の数字</returns>
    public static string SetStrNumber(Int64 number)
    {
        // Zero gives the zero numeral; a negative number skips the loop and gives an empty string.
        if (number == 0) return "〇";

        string[] symbol = { string.Empty, "十", "百", "千" };
        string[] kakuKyu = { string.Empty, "万", "億", "兆", "京" };
        string[] number10 = { string.Empty, "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        string result = string.Empty;
        int point = 0;
        // Walks the decimal digits from the lowest; point is the digit's position and thous its
        // place within a four-digit group. At each group start the group unit is prefixed when
        // that group is non-zero. A 1 in the tens, hundreds or thousands place writes the place
        // sign alone, and zeros write nothing. e.g. 10250: 5 gives 五十, 2 gives 二百五十, and the 1
        // opens the 万 group, giving 一万二百五十.
        while (number > 0)
        {
            int thous = point % 4;
            int place = (int)(number % 10);
            if (thous == 0 && number % 10000 > 0) result = kakuKyu[point / 4] + result;
            if (thous != 0 && place == 1)
                result = symbol[thous] + result;
            else if (place != 0)
                result = number10[place] + symbol[thous] + result;

            point++;
            number /= 10;
        }
        return result;
    }
    #endregion
    #region 文字列から変換

    /// <summary>
    /// 文字型から数値に変更します
    /// </summary>
    public static int ToInt32(this char self)
    {
        // Goes through the string, so '7' gives 7, not its character code 55.
        return Convert.ToInt32(self.ToString());
    }
    /// <summary>
    /// LitJsonDataからInt型に変換
    /// </summary>
    public static int ToInt32(this LitJson.JsonData self)
    {
        // Parses the text that ToString gives, so a value that does not print as an integer
        // throws.
        return Convert.ToInt32(self.ToString());
    }
    /// <summary>
    /// LitJsonDataからLong型に変換
    /// </summary>
    public static long ToInt64(this LitJson.JsonData self)
    {
        return Convert.ToInt64(self.ToString());
    }
    /// <summary>
    /// LitJsonDataからFloat型に変換
    /// </summary>
    public static float ToSingle(this LitJson.JsonData self)
    {
        return Convert.ToSingle(self.ToString());
    }
    /// <summary>
    /// LitJsonDataがオブジェクトで指定キーを持つか
    /// </summary>
    public static bool KeyExists(this LitJson.JsonData self, string key)
    {
        // False for null, for a non-object or for a missing key.
        return self != null && self.IsObject && self.ContainsKey(key);
    }

    /// <summary>
    /// LitJsonDataがオブジェクトなら辞書で返す（オブジェクトでなければnull）
    /// </summary>
    public static IDictionary<string, LitJson.JsonData> GetDictionary(this LitJson.JsonData self)
    {
        if (self == null || !self.IsObject) return null;
        // A new dictionary, so adding or removing its keys leaves self unchanged.
        var dic = new Dictionary<string, LitJson.JsonData>();
        foreach (var key in self.Keys) dic[key] = self[key];
        return dic;
    }

    /// <summary>
    /// LitJsonDataが配列ならリストで返す（配列でなければnull）
    /// </summary>
    public static IList<LitJson.JsonData> GetList(this LitJson.JsonData self)
    {
        if (self == null || !self.IsArray) return null;
        var list = new List<LitJson.JsonData>();
        for (int i = 0; i < self.Count; i++) list.Add(self[i]);
        return list;
    }

    /// <summary>
    /// WWWクラスを別スレッドで非同期破棄
    /// </summary>
    /// <param name="www">破棄するWWW</param>
    public static void AsyncDispose(this WWW www)
    {
        // The method returns at once, and only UnityException is caught and logged. Clearing www
        // afterwards affects only this captured parameter, not the caller's variable.
        var asyncDispose = new UnityAction(() =>
        {
            try
            {
                www.Dispose();
            }
            catch (UnityException e)
            {
                Debug.LogError("www dispose exception : " + e.Message);
            }
            finally
            {
                //破棄
                www = null;
            }
        });

        // The dispose runs on a thread-pool thread.
        System.Threading.Tasks.Task.Run(() => asyncDispose());
    }
    #endregion
}
