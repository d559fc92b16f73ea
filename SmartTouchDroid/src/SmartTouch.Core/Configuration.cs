/*
 * Float-based light settings for the Android side, with extensions that convert to and from the
 * model's Configuration, where Brightness corresponds to Intensity. Converting back turns each
 * float into an integer in the range 1 to 100.
 */
using System;

namespace SmartTouch.Core
{
	public class Configuration
	{
		public float Intensity { get; set; }

		public float Temperature { get; set; }

		public float Direction { get; set; }
	}

	public static class ConfigurationExt
	{
		public static Configuration ToAndroidConfiguration(this Talralor.SmartTouch.Model.Configuration configuration)
		{
			return new Configuration
			{
				Intensity = configuration.Brightness,
				Temperature = configuration.Temperature,
				Direction = configuration.Direction
			};
		}

		public static Talralor.SmartTouch.Model.Configuration ConvertFromAndroidToTalralorConfig(this Configuration configuration)
		{
			return new Talralor.SmartTouch.Model.Configuration(ToLuminaireValue(configuration.Intensity), ToLuminaireValue(configuration.Temperature), ToLuminaireValue(configuration.Direction));
		}

		/// <summary>
		/// The cast truncates toward zero before clamping, so 57.9f gives 57, 0.4f gives 1 (raised
		/// to the minimum) and 150f gives 100.
		/// </summary>
		static int ToLuminaireValue(float value)
		{
			return Math.Clamp((int)value, 1, 100);
		}
	}
}
