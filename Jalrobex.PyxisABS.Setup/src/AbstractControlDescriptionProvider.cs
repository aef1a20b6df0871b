/*
 * Makes TypeDescriptor treat the abstract type TAbstract as the concrete type TBase, so reflection
 * and instance creation asked for TAbstract use TBase instead.
 */
using System;
using System.ComponentModel;

namespace Jalrobex.PyxisABS.Setup
{
    public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
    {
        /// <summary>
        /// Wraps the provider already registered for TAbstract, so any type other than TAbstract
        /// falls through to it.
        /// </summary>
        public AbstractControlDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(TAbstract))) { }

        public override Type GetReflectionType(Type objectType, object instance)
        {
            if (objectType == typeof(TAbstract))
            {
                return typeof(TBase);
            }

            return base.GetReflectionType(objectType, instance);
        }

        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            if (objectType == typeof(TAbstract))
            {
                objectType = typeof(TBase);
            }

            return base.CreateInstance(provider, objectType, argTypes, args);
        }
    }

}
