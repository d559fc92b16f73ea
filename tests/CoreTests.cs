/*
 * Checks two conversions without running the app: slider values into the luminaire's range, and
 * preset names into its name size.
 */
using SmartTouch.Core;
using Xunit;

namespace SmartTouch.Tests
{
	public class CoreTests
	{
		[Fact]
		public void SliderValuesAreClampedIntoTheLuminairesRange()
		{
			// Intensity 0 becomes brightness 1 and temperature 100.5 becomes 100; direction 42,
			// already in range, is kept.
			var configuration = new Configuration { Intensity = 0, Temperature = 100.5f, Direction = 42 }.ConvertFromAndroidToTalralorConfig();

			Assert.Equal(1, configuration.Brightness);
			Assert.Equal(100, configuration.Temperature);
			Assert.Equal(42, configuration.Direction);
		}

		[Fact]
		public void SuitableNameIsTrimmedAndCutToTwentyBytesOfWholeCharacters()
		{
			Assert.Equal("Living room", Localization.ConvertToSuitableName("  Living room  "));
			// "Bade " is 5 UTF-8 bytes and each emoji is 4, so three emoji make 17 bytes; a fourth
			// would make 21, over 20, so it is dropped whole.
			Assert.Equal("Bade 😀😀😀", Localization.ConvertToSuitableName("Bade 😀😀😀😀"));
		}
	}
}
