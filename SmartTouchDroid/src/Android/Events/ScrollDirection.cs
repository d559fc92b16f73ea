/*
 * Names five scroll directions, numbered 0 to 4 in declaration order.
 */
namespace SmartTouch.Droid
{
	public enum ScrollDirection
	{
		Up,
		Down,
		Next,
		Previous,
		Right
	}
}
