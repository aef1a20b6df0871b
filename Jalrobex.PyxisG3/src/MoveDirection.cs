/*
 * Relative-move direction, sent with DOMOVE as its int value (Forward 0, Reverse 1).
 */
namespace Jalrobex.PyxisG3
{
	public enum MoveDirection
	{
		Forward,
		Reverse
	}
}
