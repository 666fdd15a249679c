/*
 * Builds and reads the inline BBS link tokens used in chat text. CreateLink packs quest fields
 * into a query string, passes it through ChatString.EasyEncryptString and wraps the result as
 * "@@bbs@…@@". ConvertText later finds those tokens in a message and splits it so each token is
 * its own element. GetBBSUrlName turns link data into a display label.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace BBS
{
	public class BBSLinkCreater
	{
		/// <summary>
		/// BBSリンク生成
		/// </summary>
		public static string CreateLink(int quest_id, int quest_type, int difficulty_id, int event_type, int story_id, long bid = 0, int reply_index = 0)
		{
			// Example: CreateLink(10, 1, 2, 0, 5) builds
			// "qid=10&qtype=1&diffid=2&etype=0&sid=5&bid=0&repidx=0" before it is encoded.
			string str = "qid=" + quest_id.ToString() +
						 "&qtype=" + quest_type.ToString() +
						 "&diffid=" + difficulty_id.ToString() +
						 "&etype=" + event_type.ToString() +
						 "&sid=" + story_id.ToString() +
						 "&bid=" + bid.ToString() +
						 "&repidx=" + reply_index.ToString();

			return "@@bbs@" + ChatString.EasyEncryptString(str) + "@@";
		}

		/// <summary>
		/// BBSリンク生成してクリップボード
		/// </summary>
		public static string CreateLinkAndCopy(int quest_id, int quest_type, int difficulty_id, int event_type, int story_id, long bid = 0, int reply_index = 0)
		{
			var result = CreateLink(quest_id, quest_type, difficulty_id, event_type, story_id, bid, reply_index);
			ClipBoard.ExportString(result);
			return result;
		}

		/// <summary>
		/// BBSリンク名称取得
		/// </summary>
		public static string GetBBSUrlName(string url)
		{
			// Empty or null link data yields an empty label, not the not-found name.
			if (string.IsNullOrEmpty(url))
			{
				return string.Empty;
			}

			BBSQuestData data = BBSInstance.Instance.GetBBSQuestData(url);
			return BBSLinkQuestInfo.GetBBSLinkLabelName(data);
		}

		//リンク部分抜き取り
		public static string[] ConvertText(string message)
		{
			// The match is non-greedy, so each token ends at the first following "@@"; '.' does
			// not match '\n', so a token never spans lines.
			string pattern = "@@bbs@.*?@@";
			Regex myreg = new Regex(pattern, RegexOptions.Multiline);
			MatchCollection matches = myreg.Matches(message);

			string ret = message;
			foreach (Match m in matches)
			{
				if (m.Success)
				{
					ret = ret.Replace(m.Value, '♥' + m.Value + '♥');
				}
			}

			//残りのリンク部分改行判定
			string[] cutMessage = ret.Split(new char[] { '♥' });
			for (int i = 0; i < cutMessage.Length; i++)
			{
				if (cutMessage[i].IndexOf("@@bbs@") != 0)
				{
					continue;
				}

				if (i != 0)
				{
					string pat = cutMessage[i - 1];
					// An empty segment before a token ends this iteration, so the trim of the
					// following segment is skipped as well.
					if (string.IsNullOrEmpty(pat))
					{
						continue;
					}
					if (pat[pat.Length - 1] == '\n')
					{
						cutMessage[i - 1] = pat.Substring(0, pat.Length - 1);
					}
				}

				if (i < cutMessage.Length - 1)
				{
					string nex = cutMessage[i + 1];
					if (string.IsNullOrEmpty(nex))
					{
						continue;
					}
					if (nex[0] == '\n')
					{
						cutMessage[i + 1] = nex.Substring(1);
					}
				}
			}

			return cutMessage;
		}
	}
}
