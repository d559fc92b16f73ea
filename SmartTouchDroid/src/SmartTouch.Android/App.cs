/*
 * Android application that publishes itself as AppContext in OnCreate; until then AppContext is
 * null.
 */
using Android.App;
using Android.Content;

namespace SmartTouch.Droid
{
	[Application]
	public class App : Application
	{
		public static Context AppContext { get; private set; }

		public override void OnCreate()
		{
			base.OnCreate();
			AppContext = this;
		}
	}
}
