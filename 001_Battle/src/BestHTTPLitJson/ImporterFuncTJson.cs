/*
 * Typed conversion from a TJson input to a TValue result.
 */
namespace BestHTTPLitJson
{
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
