/*
 * Internal untyped exporter that writes an object to a JsonWriter.
 */
using LitJson;

namespace BestHTTPLitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
