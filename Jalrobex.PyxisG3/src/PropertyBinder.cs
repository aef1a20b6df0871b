namespace Jalrobex.PyxisG3
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using NodaTime;

	public static class PropertyBinder
	{
		/// <summary>
		/// Fills each [PyxisProtocolKeyName] property of a new T from the reply's values and stamps
		/// the record with the current time. Keys the reply lacks leave their property unset.
		/// </summary>
		public static T BindProperties<T>(IDictionary<string, string> response)
			where T : TimeStampedDataRecord, new()
		{
			var record = new T();

			foreach (var property in typeof(T).GetProperties())
			{
				var key = (PyxisProtocolKeyNameAttribute)Attribute.GetCustomAttribute(property, typeof(PyxisProtocolKeyNameAttribute));
				string text;
				if (key == null || !response.TryGetValue(key.KeyName, out text))
					continue;

				object value;
				if (property.PropertyType == typeof(bool))
					value = Int32.Parse(text, CultureInfo.InvariantCulture) != 0;
				else if (property.PropertyType == typeof(int))
					value = Int32.Parse(text, CultureInfo.InvariantCulture);
				else
					value = text;

				property.GetSetMethod(true).Invoke(record, new[] { value });
			}

			record.ValidAt = SystemClock.Instance.GetCurrentInstant();
			return record;
		}
	}
}
