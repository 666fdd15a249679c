/*
 * Serializes a guild invitation as JSON with a fixed tag string placed in front.
 */
using System;
namespace GuildChat
{
	[Serializable]
	public class InviteSendData
	{
		public static readonly string Tag = "@_UnionInviteMessage_@";
		public string userName;
		public long userId;
		public long guildId;

		/// <summary>
		/// Returns Tag followed directly by LitJson's JSON of this object.
		/// </summary>
		public string ConvertJson()
		{
			var tmp = Tag;
			tmp += LitJson.JsonMapper.ToJson(this);
			return tmp;

		}

	}
}
