namespace Jalrobex.PyxisG3
{
	public static class BooleanExtensions
	{
		/// <summary>
		/// The protocol writes booleans as 0 and 1.
		/// </summary>
		public static int AsInteger(this bool value)
		{
			return value ? 1 : 0;
		}
	}
}
