/*
 * Internal untyped conversion from one input object to another object.
 */
namespace BestHTTPLitJson
{
	internal delegate object ImporterFunc(object input);
}
