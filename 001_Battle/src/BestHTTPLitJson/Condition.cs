/*
 * Internal LitJson position states such as InArray and Property; unrelated to Battle.Condition.
 */
namespace BestHTTPLitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
