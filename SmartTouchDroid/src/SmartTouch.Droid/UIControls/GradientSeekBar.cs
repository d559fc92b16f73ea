/*
 * A SeekBar whose progress drawable is a radial gradient that widens as progress rises.
 * Construction reads the colours and a minimum and maximum radius from XML attributes, builds the
 * gradient, and registers the bar as its own change listener. Each progress change then sets the
 * radius between minimum and maximum and reassigns the drawable, passing user-made changes on to
 * an optional listener.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Exception = System.Exception;

namespace SmartTouch.Droid
{
    public class GradientSeekBar : SeekBar, SeekBar.IOnSeekBarChangeListener
    {
        private const int MiddleX = 200;
        private const int MiddleY = 200;
        private int _gradientCenterColor;
        private int _gradientEdgeColor;
        private int _gradientRadius;
        private IGradientSeekBarChangeListener _listener;
        /// <summary>
        /// Maximum radius minus minimum radius; progress scales linearly across this span.
        /// </summary>
        private int _radiusRange;
        private GradientDrawable _seekBarGradient;

        public GradientSeekBar(Context context)
            : this(context, null)
        {
            init(context, null);
        }

        public GradientSeekBar(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
            init(context, attrs);
        }

        public GradientSeekBar(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            init(context, attrs);
        }

        /// <summary>
        /// The getter is private, so only the bar itself can read the listener back.
        /// </summary>
        public IGradientSeekBarChangeListener Listener
        {
            private get { return _listener; }
            set { _listener = value; }
        }

        private void init(Context context, IAttributeSet attrs)
        {
            initializeFromAttributeSet(context, attrs);
            SetOnSeekBarChangeListener(this);
            updateGradient();
        }

        private void initializeFromAttributeSet(Context context, IAttributeSet attrs)
        {
            // Without attributes the fields keep their zero defaults, so the colours and radius
            // stay zero and progress never changes the radius.
            if (attrs == null)
            {
                return;
            }

            var typeArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.GradientSeekBar, 0, 0);
            try
            {
                _gradientCenterColor = typeArray.GetColor(Resource.Styleable.GradientSeekBar_gsb_color_center, Color.White);
                _gradientEdgeColor = typeArray.GetColor(Resource.Styleable.GradientSeekBar_gsb_color_edge, Color.Red);
                var maxRadius = typeArray.GetInteger(Resource.Styleable.GradientSeekBar_gsb_radius, context.Resources.GetInteger(Resource.Integer.gsb_default_value));
                _gradientRadius = typeArray.GetInteger(Resource.Styleable.GradientSeekBar_gsb_min_radius, context.Resources.GetInteger(Resource.Integer.gsb_default_value));
                // For example, gsb_radius 300 and gsb_min_radius 100 give a range of 200.
                _radiusRange = maxRadius - _gradientRadius;
            }
            finally
            {
                // Recycling in finally releases the TypedArray even if reading an attribute
                // throws.
                typeArray.Recycle();
            }
        }

        private void updateGradient()
        {
            _seekBarGradient = new GradientDrawable();
            _seekBarGradient.SetOrientation(GradientDrawable.Orientation.LeftRight);
            _seekBarGradient.SetGradientType(GradientType.RadialGradient);
            _seekBarGradient.SetGradientCenter(MiddleX, MiddleY);
            // The edge colour is listed twice, so it fills the outer two of the three gradient
            // stops.
            _seekBarGradient.SetColors(new[] { _gradientCenterColor, _gradientEdgeColor, _gradientEdgeColor });
            _seekBarGradient.SetGradientRadius(_gradientRadius);
            ProgressDrawable = _seekBarGradient;
        }

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // The float cast avoids integer division; progress 25 of Max 100 gives 0.25, then with
            // range 200 the offset is 50 and the radius is min plus 50.
            var progressFraction = (float)progress / Max;
            var gradientOffset = (int)(_radiusRange * progressFraction);
            _seekBarGradient.SetGradientRadius(_gradientRadius + gradientOffset);
            // Reassigning the drawable makes the bar use the updated radius.
            ProgressDrawable = _seekBarGradient;

            // Programmatic progress changes still resize the gradient but are not forwarded.
            if (fromUser)
            {
                if (Listener != null)
                {
                    Listener.OnProgressChanged(seekBar, progress);
                }
            }
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        public interface IGradientSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress);
        }
    }
}
