/*
 * Maps small integer keys to fixed ints and floats, several of them Android resource ids from the
 * generated Resource class, so callers can fetch values by key instead of by resource name. Both
 * getters index a dictionary directly, so a key that is not listed throws KeyNotFoundException
 * rather than giving a default.
 */
using System.Collections.Generic;
using SmartTouch.Droid;

namespace EmbeddedResources
{
	public static class ResourceData
	{
		/// <summary>
		/// Keys are sparse and the int and float tables use separate key sets, so the same key
		/// means different things: 2 gives 1 from GetInt but 0.2f from GetFloat, and 9 gives 8 here
		/// but 50f there.
		/// </summary>
		static readonly Dictionary<int, int> ints = new Dictionary<int, int>
		{
			[2] = 1,
			[4] = 5,
			[5] = 100,
			[6] = 0,
			[7] = Resource.Integer.brightness_max,
			[8] = 4,
			[9] = 8,
			[10] = Resource.Layout.DashboardFragment,
			[11] = Resource.Id.luminaire,
			[15] = 2,
			[20] = 3,
			[39] = Resource.Layout.InfoFragment,
			[49] = Resource.Id.header,
			[50] = Resource.Id.appInfo,
			[51] = Resource.Id.softwareVersion,
			[52] = Resource.Id.temperatureSeekBar,
			[53] = Resource.Id.termsButton,
			[54] = Resource.Id.brightnessSeekBar,
			[55] = Resource.Id.rateText,
			[56] = Resource.Id.rotationSeekBar,
			[57] = Resource.Id.webSiteButton,
			[58] = Resource.Integer.seekbar_max,
			[59] = Resource.Id.mainLayout,
			[60] = Resource.Id.textLayout,
			[61] = Resource.Id.text,
			[62] = Resource.Id.discoverButton,
			[63] = -2, // ViewGroup.LayoutParams.WrapContent
			[64] = 17, // GravityFlags.Center
			[65] = Resource.Id.bottomFrame,
			[66] = Resource.Dimension.preset_name_text_size,
			[70] = 80, // GravityFlags.Bottom
		};

		static readonly Dictionary<int, float> floats = new Dictionary<int, float>
		{
			[0] = 100f,
			[2] = 0.2f,
			[3] = 1f,
			[9] = 50f,
			[10] = 2f,
		};

		public static int GetInt(int index)
		{
			return ints[index];
		}

		public static float GetFloat(int index)
		{
			return floats[index];
		}
	}
}
