namespace Jalrobex.PyxisG3
{
	using System;

	/// <summary>
	/// Names the key of a reply body line ("Key = Value") that fills the property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class PyxisProtocolKeyNameAttribute
		: Attribute
	{
		public PyxisProtocolKeyNameAttribute(string keyName)
		{
			KeyName = keyName;
		}

		public string KeyName { get; private set; }
	}
}
