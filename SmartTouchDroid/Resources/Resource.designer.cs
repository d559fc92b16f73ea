namespace SmartTouch.Droid
{
	public partial class Resource
	{
		public partial class Attribute
		{
			public const int lv_up_warm = 0x7f010000;
			public const int lv_up_cold = 0x7f010001;
			public const int lv_down_warm = 0x7f010002;
			public const int lv_down_cold = 0x7f010003;
			public const int lv_up_off = 0x7f010004;
			public const int lv_middle = 0x7f010005;
			public const int gsb_color_center = 0x7f010006;
			public const int gsb_color_edge = 0x7f010007;
			public const int gsb_radius = 0x7f010008;
			public const int gsb_min_radius = 0x7f010009;
			public const int VerticalViewPager_swipe = 0x7f01000a;
		}

		public partial class Drawable
		{
			public const int luminaire_up_warm = 0x7f020000;
			public const int luminaire_up_cold = 0x7f020001;
			public const int luminaire_down_warm = 0x7f020002;
			public const int luminaire_down_cold = 0x7f020003;
			public const int luminaire_up_off = 0x7f020004;
			public const int luminaire_middle = 0x7f020005;
		}

		public partial class Mipmap
		{
			public const int scroll_down = 0x7f030000;
			public const int scroll_up = 0x7f030001;
		}

		public partial class Layout
		{
			public const int activity_main = 0x7f040000;
			public const int DashboardFragment = 0x7f040001;
			public const int InfoFragment = 0x7f040002;
			public const int SavedLuminairesFragment = 0x7f040003;
			public const int SavePresetPopup = 0x7f040004;
		}

		public partial class Integer
		{
			public const int gsb_default_value = 0x7f050000;
			public const int seekbar_max = 0x7f050001;
			public const int brightness_max = 0x7f050002;
		}

		public partial class Dimension
		{
			public const int preset_name_text_size = 0x7f060000;
		}

		public partial class Id
		{
			public const int vertical_viewPager = 0x7f070000;
			public const int luminaire = 0x7f070001;
			public const int textLayout = 0x7f070002;
			public const int text = 0x7f070003;
			public const int mainLayout = 0x7f070004;
			public const int temperatureSeekBar = 0x7f070005;
			public const int brightnessSeekBar = 0x7f070006;
			public const int rotationSeekBar = 0x7f070007;
			public const int discoverButton = 0x7f070008;
			public const int scrollButton = 0x7f070009;
			public const int header = 0x7f07000a;
			public const int appInfo = 0x7f07000b;
			public const int softwareVersion = 0x7f07000c;
			public const int termsButton = 0x7f07000d;
			public const int rateText = 0x7f07000e;
			public const int webSiteButton = 0x7f07000f;
			public const int firstLuminaire = 0x7f070010;
			public const int secondLuminaire = 0x7f070011;
			public const int thirdLuminaire = 0x7f070012;
			public const int fourthLuminaire = 0x7f070013;
			public const int bottomFrame = 0x7f070014;
			public const int luminaireName = 0x7f070015;
		}

		public partial class Styleable
		{
			public static int[] LuminaireView = new int[] { Attribute.lv_up_warm, Attribute.lv_up_cold, Attribute.lv_down_warm, Attribute.lv_down_cold, Attribute.lv_up_off, Attribute.lv_middle };
			public const int LuminaireView_lv_up_warm = 0;
			public const int LuminaireView_lv_up_cold = 1;
			public const int LuminaireView_lv_down_warm = 2;
			public const int LuminaireView_lv_down_cold = 3;
			public const int LuminaireView_lv_up_off = 4;
			public const int LuminaireView_lv_middle = 5;
			public static int[] GradientSeekBar = new int[] { Attribute.gsb_color_center, Attribute.gsb_color_edge, Attribute.gsb_radius, Attribute.gsb_min_radius };
			public const int GradientSeekBar_gsb_color_center = 0;
			public const int GradientSeekBar_gsb_color_edge = 1;
			public const int GradientSeekBar_gsb_radius = 2;
			public const int GradientSeekBar_gsb_min_radius = 3;
			public static int[] VerticalViewPager = new int[] { Attribute.VerticalViewPager_swipe };
			public const int VerticalViewPager_VerticalViewPager_swipe = 0;
		}
	}
}
