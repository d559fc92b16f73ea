/*
 * Supplies the vertical pager's five fragments on demand: an info page at 0, the dashboard at 1,
 * and three saved-luminaires lists at 2 to 4, each built with a flag and an integer argument.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using EmbeddedResources;

namespace SmartTouch.Droid
{
	public class VerticalPagerAdapter : FragmentStatePagerAdapter
	{
		public VerticalPagerAdapter(FragmentManager fm) : base(fm)
		{
		}

		public override int Count
		{
			get
			{
			    // Must match the indices GetItem handles (0 to 4) and the offscreen limit the
			    // activity sets.
			    return 5;
			}
		}

		public override Fragment GetItem(int i)
		{
		    if (i == 0)
		        return InfoFragment.NewInstance();
		    if (i == 1)
		        return DashboardFragment.NewInstance();
		    if (i == 2)
		        return SavedLuminairesFragment.NewInstance(false, 0);
		    if (i == 3)
		        return SavedLuminairesFragment.NewInstance(false, ResourceData.GetInt(8));
		    // Index 4 is the only list created with true, and any index outside 0 to 4 returns
		    // null.
		    if (i == 4)
                return SavedLuminairesFragment.NewInstance(true, ResourceData.GetInt(9));
		    return null;
		}
	}
}
