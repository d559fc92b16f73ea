/*
 * Converts between the Core configuration type and the model configuration and preset types. Also
 * provides a generic enum parser that the event classes use.
 */
using Android.Views;
using Android.Widget;
using Talralor.SmartTouch.Model;
using SmartTouch.Core;
using System;
using System.Linq;


namespace SmartTouch.Droid
{
	public static class Utils
	{
		/// <summary>
		/// Parses the value's string form, so an enum value, its name or its numeric text all work.
		/// A null value throws, as does a name the enum does not define.
		/// </summary>
		public static EnumType ParseEnum<EnumType>(object enumObject)
		{
			return (EnumType)Enum.Parse(typeof(EnumType), enumObject.ToString());
		}

		public static SmartTouch.Core.Configuration FromTalralorToAndroidConfiguration (Talralor.SmartTouch.Model.Configuration config) 
		{

			// Brightness on the model side maps to Intensity on the Core side; direction and
			// temperature keep their names.
			return new SmartTouch.Core.Configuration
			{
                Intensity = config.Brightness,
                Direction = config.Direction,
                Temperature = config.Temperature,
			};
		}


		public static Talralor.SmartTouch.Model.Configuration FromAndroidToTalralorConfiguration (this SmartTouch.Core.Configuration config)
		{
			// The constructor takes intensity, temperature and direction in that order, each cast
			// to int.
			return new Talralor.SmartTouch.Model.Configuration ((int)config.Intensity, (int)config.Temperature, (int)config.Direction);
		}

        public static Talralor.SmartTouch.Model.Preset[] FromTalralorToAndroidPresets (this Talralor.SmartTouch.Model.Preset[] presets)
        {
           // Builds new Preset objects that keep each name and pass the configuration through
           // ToAndroidConfiguration and then back through FromAndroidToTalralorConfiguration.
           return presets
                    .Select(preset => new Talralor.SmartTouch.Model.Preset ( 
                        preset.Name, 
                        Utils.FromAndroidToTalralorConfiguration(preset.Configuration.ToAndroidConfiguration())
                        ))
                    .ToArray();
        }
	}
}
