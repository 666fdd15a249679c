using System.Collections.Generic;

namespace BestHTTP.SignalR.JsonEncoders
{
    /// <summary>
    /// Encode/Decode SignalR json data with LitJson library.
    /// </summary>
    public sealed class LitJsonEncoder : IJsonEncoder
    {
        public LitJsonEncoder() { }

        public string Encode(object obj)
        {
            var writer = new LitJson.JsonWriter();
            LitJson.JsonMapper.ToJson(obj, writer);
            return writer.ToString();
        }

        public IDictionary<string, object> DecodeMessage(string json)
        {
            LitJson.JsonReader reader = new LitJson.JsonReader(json);

            // The text must be a JSON object at top level, because it is mapped onto a dictionary
            // keyed by string; each call uses a fresh reader.
            return LitJson.JsonMapper.ToObject<Dictionary<string, object>>(reader);
        }
    }
}
