/*
 * Static accessor for the single SmartTouchVM instance.
 */
namespace SmartTouch.Core.Arena
{
	public static class ViewModels
	{
		public static SmartTouchVM SmartTouch => SmartTouchVM.GetInstance();
	}
}
