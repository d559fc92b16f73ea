// Stand-in for the Android support libraries (v4, v7): fragments, the view pager, permission checks, AppCompat activity and dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment
	{
		public Android.App.Activity Activity { get; internal set; }

		public Bundle Arguments { get; set; }

		public Android.Content.Res.Resources Resources => Device.Resources;

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}

	public class FragmentManager
	{
		internal readonly List<Fragment> Fragments = new List<Fragment>();
	}

	public abstract class FragmentStatePagerAdapter
	{
		internal readonly FragmentManager Manager;

		protected FragmentStatePagerAdapter(FragmentManager fm) => Manager = fm;

		public abstract int Count { get; }

		public abstract Fragment GetItem(int position);
	}
}

namespace Android.Support.V4.Content
{
	public static class PermissionChecker
	{
		public static int CheckSelfPermission(Context context, string permission) => Device.Granted.Contains(permission) ? 0 : -1;
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public class ViewPager : ViewGroup
	{
		FragmentStatePagerAdapter adapter;
		int current;
		float startX;
		bool dragging;
		IOnPageChangeListener listener;
		IPageTransformer transformer;

		public ViewPager(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}

		public int OffscreenPageLimit { get; set; }

		public FragmentStatePagerAdapter Adapter
		{
			get => adapter;
			set
			{
				adapter = value;
				Device.Pager = this;
				// Every page's fragment is created and its view built as soon as the adapter is
				// set. OffscreenPageLimit is ignored and OnResume is never called, whereas the
				// real ViewPager creates pages lazily around the current item.
				for (var i = 0; i < value.Count; i++)
				{
					var fragment = value.GetItem(i);
					value.Manager.Fragments.Add(fragment);
					fragment.Activity = Device.Activity;
					var view = fragment.OnCreateView(LayoutInflater.From(Device.Activity), this, null);
					fragment.OnViewCreated(view, null);
					AddView(view);
				}
			}
		}

		public int CurrentItem
		{
			get => current;
			set
			{
				value = Math.Clamp(value, 0, adapter.Count - 1);
				if (value == current)
					return;
				current = value;
				listener?.OnPageSelected(value);
				for (var i = 0; i < ChildCount; i++)
					transformer?.TransformPage(Children[i], i - value);
			}
		}

		public void SetOnPageChangeListener(IOnPageChangeListener l) => listener = l;

		/// <summary>
		/// reverseDrawingOrder is ignored in this stub, while the real ViewPager uses it to choose
		/// the order in which pages are drawn.
		/// </summary>
		public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer t) => transformer = t;

		public override bool OnInterceptTouchEvent(MotionEvent ev) => Track(ev);

		public override bool OnTouchEvent(MotionEvent ev)
		{
			if (Track(ev) && ev.Action == MotionEventActions.Up && Math.Abs(ev.GetX() - startX) > Width / 3f)
				CurrentItem += ev.GetX() < startX ? 1 : -1;
			return true;
		}

		bool Track(MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down)
				(startX, dragging) = (ev.GetX(), false);
			else if (ev.Action == MotionEventActions.Move && Math.Abs(ev.GetX() - startX) > 8)
				dragging = true;
			return dragging;
		}

		public interface IOnPageChangeListener
		{
			void OnPageSelected(int position);
		}

		public interface IPageTransformer
		{
			void TransformPage(View page, float position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public virtual void OnPageSelected(int position)
			{
			}
		}
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
		public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
	}

	public class AlertDialog : Android.App.Dialog
	{
		public class Builder
		{
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context)
			{
			}

			public Builder SetTitle(string title) => With(() => dialog.Title = title);

			public Builder SetView(View view) => With(() => dialog.View = view);

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(() => (dialog.Positive, dialog.OnPositive) = (text, handler));

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => With(() => (dialog.Negative, dialog.OnNegative) = (text, handler));

			/// <summary>
			/// Create returns the same dialog on every call, whereas the real builder constructs a
			/// new dialog each time.
			/// </summary>
			public AlertDialog Create() => dialog;

			Builder With(Action set)
			{
				set();
				return this;
			}
		}
	}
}
