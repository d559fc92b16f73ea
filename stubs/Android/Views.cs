// Stand-in for the Android API (Mono.Android): views, widgets, touch events, colors and drawables.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	public enum ComplexUnitType
	{
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		readonly uint argb;

		Color(uint argb) => this.argb = argb;

		public static Color White => new Color(0xFFFFFFFF);

		public static Color Red => new Color(0xFFFF0000);

		public static implicit operator int(Color color) => (int)color.argb;
	}
}

namespace Android.Graphics.Drawables
{
	public enum GradientType
	{
		RadialGradient = 1
	}

	public class Drawable
	{
	}

	public class GradientDrawable : Drawable
	{
		internal Orientation Direction;
		internal GradientType Type;
		internal float CenterX, CenterY, Radius;
		internal int[] Colors;

		public enum Orientation
		{
			LeftRight
		}

		public void SetOrientation(Orientation orientation) => Direction = orientation;

		public void SetGradientType(GradientType gradient) => Type = gradient;

		public void SetGradientCenter(float x, float y) => (CenterX, CenterY) = (x, y);

		public void SetColors(int[] colors) => Colors = colors;

		public void SetGradientRadius(float gradientRadius) => Radius = gradientRadius;
	}
}

namespace Android.Views
{
	public enum ViewStates
	{
		Visible,
		Invisible,
		Gone
	}

	public enum GravityFlags
	{
	}

	public enum OverScrollMode
	{
		Never = 2
	}

	public enum MotionEventActions
	{
		Down,
		Up,
		Move
	}

	public class MotionEvent
	{
		float x, y;

		internal MotionEvent(MotionEventActions action, float x, float y) => (Action, this.x, this.y) = (action, x, y);

		public MotionEventActions Action { get; }

		public float GetX() => x;

		public float GetY() => y;

		public void SetLocation(float x, float y) => (this.x, this.y) = (x, y);
	}

	public class LayoutInflater
	{
		Context context;

		public static LayoutInflater From(Context context) => new LayoutInflater { context = context };

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Device.Inflate(context, resource);
			if (!attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}
	}

	public class View
	{
		IOnClickListener clickListener;
		IOnLongClickListener longClickListener;

		public View(Context context, IAttributeSet attrs = null)
		{
			if ((attrs as Attrs)?["id"] is string id)
				Id = Device.Ref(id);
		}

		public event EventHandler Click;

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public float Alpha { get; set; } = 1;

		public float TranslationX { get; set; }

		public float TranslationY { get; set; }

		/// <summary>
		/// Width and Height are fixed at 1080 and 1920 in this stub, while a real view reports its
		/// laid-out size, which is 0 before layout.
		/// </summary>
		public int Width => 1080;

		public int Height => 1920;

		public OverScrollMode OverScrollMode { get; set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public Resources Resources => Device.Resources;

		public void SetOnClickListener(IOnClickListener l) => clickListener = l;

		public void SetOnLongClickListener(IOnLongClickListener l) => longClickListener = l;

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public View FindViewById(int id) => Device.Walk(this, 0, true).FirstOrDefault(v => v.View.Id == id).View;

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		internal void PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			clickListener?.OnClick(this);
		}

		internal void PerformLongClick() => longClickListener?.OnLongClick(this);

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public interface IOnLongClickListener
		{
			bool OnLongClick(View v);
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}

		public int ChildCount => Children.Count;

		public void AddView(View child) => Children.Add(child);

		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

		public class LayoutParams
		{
			public const int MatchParent = -1;

			/// <summary>
			/// The width and height are discarded in this stub, unlike the real LayoutParams, which
			/// stores them in its Width and Height fields.
			/// </summary>
			public LayoutParams(int width, int height)
			{
			}
		}
	}
}

namespace Android.Widget
{
	public enum Orientation
	{
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
		{
		}

		public Orientation Orientation { get; set; }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public GravityFlags Gravity { get; set; }
		}
	}

	public class TextView : View
	{
		public TextView(Context context, IAttributeSet attrs = null) : base(context, attrs) => Text = (attrs as Attrs)?["text"];

		public string Text { get; set; }

		/// <summary>
		/// The text size is ignored in this stub, while the real TextView applies it to its text.
		/// </summary>
		public void SetTextSize(ComplexUnitType unit, float size)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}

		/// <summary>
		/// Both image setters do nothing in this stub, while the real ImageView loads the resource
		/// and applies the bounds setting.
		/// </summary>
		public void SetImageResource(int resId)
		{
		}

		public void SetAdjustViewBounds(bool adjustViewBounds)
		{
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
		}
	}

	public class SeekBar : View
	{
		int progress;
		IOnSeekBarChangeListener listener;

		public SeekBar(Context context, IAttributeSet attrs = null) : base(context, attrs)
		{
			if ((attrs as Attrs)?["max"] is string max)
				Max = Device.Int(max);
		}

		public SeekBar(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs)
		{
		}

		public int Max { get; set; } = 100;

		public int Progress
		{
			get => progress;
			set => SetProgress(value, false);
		}

		public Drawable ProgressDrawable { get; set; }

		public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;

		internal void SetProgress(int value, bool fromUser)
		{
			value = Math.Clamp(value, 0, Max);
			if (value == progress)
				return;
			progress = value;
			listener?.OnProgressChanged(this, value, fromUser);
		}

		public interface IOnSeekBarChangeListener
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
		}
	}
}
