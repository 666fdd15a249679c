using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
    /// <summary>
    /// Encode/Decode Socket.IO json data with LitJson library.
    /// </summary>
    public sealed class LitJsonEncoder : IJsonEncoder
    {
        public LitJsonEncoder() { }

        public List<object> Decode(string json)
        {
            var reader = new LitJson.JsonReader(json);

            // The text must be a JSON array at top level; elements keep their order in the list.
            return LitJson.JsonMapper.ToObject<List<object>>(reader);
        }

        /// <summary>
        /// Emits a JSON array, the shape Decode reads back.
        /// </summary>
        public string Encode(List<object> obj)
        {
            var writer = new LitJson.JsonWriter();
            LitJson.JsonMapper.ToJson(obj, writer);

            return writer.ToString();
        }
    }
}
