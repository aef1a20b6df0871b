/*
 * Reports whether the code runs on Mono by looking up the Mono.Runtime type.
 */
using System;

namespace Jalrobex.NetworkHelpers
{
	static class RandomFunctions
	{
		internal static bool IsRunningOnMono()
		{
			return Type.GetType("Mono.Runtime") != null;
		}
	}
}
