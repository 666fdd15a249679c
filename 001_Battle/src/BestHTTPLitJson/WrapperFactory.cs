namespace BestHTTPLitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
