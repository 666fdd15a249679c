/*
 * Callback for a click on a 2D collider, given the ColliderPointer.
 */
namespace Collider2DEvent
{
	public interface IClickCollider2D
	{
		void OnClickCollider2D(ColliderPointer pointer);
	}
}
