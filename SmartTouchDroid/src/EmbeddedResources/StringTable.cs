/*
 * Looks up fixed display strings by numeric id; an id that is not listed throws
 * KeyNotFoundException. Entry 20007 is a composite format taking two arguments.
 */
using System.Collections.Generic;

namespace EmbeddedResources
{
	public static class StringTable
	{
		static readonly Dictionary<int, string> strings = new Dictionary<int, string>
		{
			[20007] = "{0} ({1})",
			[20025] = "Web site",
			[20036] = "SmartTouch",
			[20056] = "-",
			[20072] = "Terms of use",
			[20090] = "App version: ",
			[20360] = "Rate SmartTouch in the store",
			[20425] = "Luminaire software: ",
		};

		public static string Get(int id)
		{
			return strings[id];
		}
	}
}
