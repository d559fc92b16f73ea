/*
 * Fixed English texts shown to the user, plus a helper that trims a name and shortens it to fit a
 * 20-byte UTF-8 limit.
 */
using System.Text;

namespace SmartTouch.Core
{
	public static class Localization
	{
		const int NameMaxBytes = 20;

		public static string Invisible => "Invisible";
		public static string Connecting => "Connecting";
		public static string Busy => "Busy";
		public static string GetCloser => "Get closer";
		public static string TurnOnBluetooth => "Turn on Bluetooth";
		public static string Press2Seconds => "Press 2 seconds";
		public static string Preset => "Preset";
		public static string PopupName => "Name";
		public static string PopupSave => "Save";
		public static string PopupCancel => "Cancel";
		public static string Ok => "OK";
		public static string LocationPopupServiceTitle => "Location service";
		public static string LocationPopupServiceText => "Please turn on the location service: Android needs it to find the luminaire over Bluetooth.";
		public static string LocationPopupRuntimePermissionTitle => "Location permission";
		public static string LocationPopupRuntimePermissionText => "Please allow the location permission: Android needs it to find the luminaire over Bluetooth.";

		/// <summary>
		/// Leading and trailing whitespace is removed before counting, so it uses no bytes; a null
		/// name throws NullReferenceException from Trim.
		/// </summary>
		public static string ConvertToSuitableName(string name)
		{
			var suitable = new StringBuilder();
			var length = 0;
			foreach (var rune in name.Trim().EnumerateRunes())
			{
				// Counts the UTF-8 bytes of whole runes, so no character is ever split: "Café"
				// costs 5 bytes because é takes 2, and a name of seven 3-byte characters keeps six
				// (18 bytes), since the seventh would make 21.
				length += rune.Utf8SequenceLength;
				// Stops at the first rune that overflows instead of skipping it, so the result is
				// always a prefix and later shorter runes are dropped too.
				if (length > NameMaxBytes)
					break;
				suitable.Append(rune.ToString());
			}
			return suitable.ToString();
		}
	}
}
