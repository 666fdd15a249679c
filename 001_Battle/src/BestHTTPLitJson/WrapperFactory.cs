/*
 * Parameterless factory that returns an IJsonWrapper.
 */
using LitJson;

namespace BestHTTPLitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
