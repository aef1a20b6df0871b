using System;

namespace ASCOM.AlveTro.Instance
{
    /// <summary>
    /// Attribute to specify the instance identifier.
    /// </summary>
    public class InstanceIDAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the instance identifier.
        /// </summary>
        /// <value>The instance identifier.</value>
        public int InstanceID { get; set; } = 1;
        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceIDAttribute"/> class.
        /// </summary>
        public InstanceIDAttribute() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceIDAttribute"/> class.
        /// </summary>
        /// <param name="instanceID">The instance identifier.</param>
        public InstanceIDAttribute(int instanceID)
        {
            // The parameterless constructor leaves the identifier at 1, which matches the fallback
            // Rotator uses when the attribute is absent.
            InstanceID = instanceID;
        }
    }
}
