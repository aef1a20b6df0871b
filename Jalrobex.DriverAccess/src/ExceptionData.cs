/*
 * Holds one settable error message string as a plain data object.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Jalrobex.DriverAccess
{
    public class ExceptionData
    {
        public string ExceptionMessage { get; set; }
    }
}
