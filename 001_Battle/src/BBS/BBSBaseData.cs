/*
 * Holds one bulletin-board post. Set fills the fields from a server JSON object, and the static
 * Get factories build partial instances that carry only the fields needed for a contribution,
 * reply, report, favorite or selection. The factories can assign the private setters because
 * object initializers inside the class can reach them. GetContributionData reads the transmission
 * and board singletons, and GetFavoriteData reads the board's link flag, so those singletons must
 * exist before those calls. SetReplyIndex and IsDeletedData both depend on whether deleted_time
 * holds a value.
 */
using UnityEngine;
using System;
using LitJson;

namespace BBS
{
	public class BBSBaseData : BaseGameData
	{
		public long id { get ; private set;}

		public int  quest_id { get ; private set;}
		public int  quest_type { get ; private set;}
		public int  content_id { get ; private set;} // 投稿一つ毎にかならず存在するもの
		public int  content_category { get ; private set;} // カテゴリ

		public string title { get ; private set;} // タイトル

		public long user_id { get ; private set;} // ユーザーID
		public string user_name { get ; private set;} // ユーザー名
		public int user_icon_id { get ; private set;} // 使用アイコンID
		public int user_multi_rank { get ; private set;} // マルチランク

		public string content { get ; private set;} // 投稿コンテンツ　コメント
		public int favorite_count { get ; private set;} // お気に入り数

		public int reply_index { get; private set;} // 返信時に回答されたレス、回答されてなければ０
		public int reply_count { get; private set;} // 子リプライの数

		public string movie_url { get ; private set;} // 動画URL

		public string post_time { get ; private set;} // 投稿時間

		public string deleted_time { get ; private set;} // 削除日時

		public JsonData reply;

		/// <summary>
		/// Numbers are read through ToString and Convert, so a JSON number and a numeric string
		/// both parse. Only reply_count, deleted_time and reply are checked before they are read,
		/// and reply_count falls back to 0 when absent.
		/// </summary>
		public void Set(JsonData json)
		{
			id = System.Convert.ToInt64(json["id"].ToString());
			quest_id = System.Convert.ToInt32( json["quest_id"].ToString() );
			quest_type = System.Convert.ToInt32( json["quest_type"].ToString() );
			content_id = System.Convert.ToInt32( json["content_id"].ToString() );
			content_category = System.Convert.ToInt32( json[ "content_category"].ToString() );
			title = json[ "title" ].ToString();
			user_id = System.Convert.ToInt64(json[ "user_id"].ToString() );
			user_name = json[ "user_name" ].ToString();
			user_icon_id = System.Convert.ToInt32(json[ "user_icon_id" ].ToString() );
			user_multi_rank = System.Convert.ToInt32( json["user_multi_rank"].ToString() );
			content = json[ "content" ].ToString();
			favorite_count = System.Convert.ToInt32( json["favorite_count"].ToString() );

			if( json.KeyExists("reply_count") ) {
				reply_count = System.Convert.ToInt32( json["reply_count"].ToString() );
			} else {
				reply_count = 0;
			}

			movie_url = json[ "movie_url" ].ToString();
			post_time = json[ "post_time" ].ToString();
			// deleted_time stays null unless the server sends a value, and that is exactly what
			// IsDeletedData tests.
			if ( json[ "deleted_time" ] != null ) {
				deleted_time = json[ "deleted_time" ].ToString();
			}

			// The replies are kept as the raw JSON node and are not parsed here.
			if ( json.KeyExists( "reply" ) ) {
				reply = json[ "reply" ];
			}
		}
		
		/// <summary>
		/// A deleted post keeps its current reply_index (0 unless set earlier), so a removed post
		/// cannot be given a reply number.
		/// </summary>
		public void SetReplyIndex( int replyIndex ) {
			// 削除済みの場合は設定しない
			if ( string.IsNullOrEmpty( deleted_time ) ) {
				reply_index = replyIndex;
			}
		}

		/// <summary>
		/// 削除済みデータかどうか
		/// </summary>
		/// <returns><c>true</c> if this instance is deleted data; otherwise, <c>false</c>.</returns>
		public bool IsDeletedData() {
			return !string.IsNullOrEmpty( deleted_time );
		}

		// 各種データ取得

		public static BBSBaseData GetContributionData( int category, string title, string content, string murl ) {
			// Only the fields a new post submission needs are filled in; id, content_id and the
			// user fields keep their defaults.
			return new BBSBaseData() { 
				quest_id = Singleton<BBSTransmissionManager>.Instance.GetTransmissionQuestID().ToInt32(),
				quest_type = (int)Singleton<BBS.BBSManager>.Instance.QuestType,
				content_category = category,
				title = title,
				content = content,
				movie_url = murl,
				};
		}

		public static BBSBaseData GetReplyData( long bid, int content_id, int category, string title, string content, string murl ) {
			return new BBSBaseData() { 
				id = bid,
				content_id = content_id,
				content_category = category,
				title = title,
				content = content,
				movie_url = murl,
			};
		}
		
		public static BBSBaseData GetReportData( long bid, int category, string content, int reply_index ) {
			return new BBSBaseData() {
				id = bid,
				content_category = category, 
				content = content,
				reply_index = reply_index
			};
		}

		/// <summary>
		/// content_id is copied only when the board was opened from a link; otherwise 0 is sent
		/// along with the id and reply index.
		/// </summary>
		public static BBSBaseData GetFavoriteData(BBSBaseData data)
		{
			return new BBSBaseData() {
				id = data.id,
				content_id = Singleton<BBSManager>.Instance.IsFromLink ? data.content_id : 0,
				reply_index = data.reply_index
			};
		}
		
		public static BBSBaseData GetSelectData(long bid)
		{
			return new BBSBaseData(){ id = bid };
		}
		
	}
	
}
