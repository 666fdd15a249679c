/*
 * Typed public counterpart of ExporterFunc that writes a T to a JsonWriter.
 */
using LitJson;

namespace BestHTTPLitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
