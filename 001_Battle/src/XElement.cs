/// <summary>
/// Plain mutable holder; element is a public field that callers may reassign.
/// </summary>
public class XElement<T>
{
	public T element;

	public XElement(T element)
	{
		this.element = element;
	}
}
