namespace Jalrobex.PyxisG3
{
	/// <summary>
	/// An enumaration of the different types of Pyxis responses.
	/// </summary>
	public enum ResponseType
	{
		/// <summary>
		/// The response contains an error or log message.
		/// </summary>
		Error = 0,

		/// <summary>
		/// The response is in response to a CURRENT.
		/// </summary>
		Status = 1,

		/// <summary>
		/// The response is in response to a CONFIG.
		/// </summary>
		Configuration = 2,

		/// <summary>
		/// The response is in response to a movement command, such
		/// as DOMOVE, DOFOCUS, etc.
		/// </summary>
		Movement = 3,

		/// <summary>
		/// The response does not fit into any other category.
		/// </summary>
		Other = 99
	}
}
