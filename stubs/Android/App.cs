// Stand-in for the Android API (Mono.Android): application, activities, context, resources, intents, dialogs and system services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
		}
	}

	public static class Resource
	{
		public static class Style
		{
			public const int ThemeHolo = 16973931;
		}
	}
}

namespace Android.App
{
	public class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }

		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class ApplicationAttribute : Attribute
	{
	}

	public class Application : Context
	{
		public static Context Context { get; internal set; }

		public virtual void OnCreate()
		{
		}
	}

	public class Activity : Context
	{
		internal View Content;

		public void SetContentView(int layoutResID) => Content = LayoutInflater.From(this).Inflate(layoutResID, null);

		public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

		public void RunOnUiThread(Action action) => Device.RunOnUi(action);

		/// <summary>
		/// Grants every requested permission at once and records it in Device.Granted, with no
		/// prompt and no OnRequestPermissionsResult callback; Android asks the user and reports the
		/// result later.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			foreach (var permission in permissions)
			{
				Device.Print("permission requested: " + permission);
				Device.Granted.Add(permission);
			}
		}

		protected internal virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected internal virtual void OnResume()
		{
		}

		protected internal virtual void OnPause()
		{
		}

		protected internal virtual void OnDestroy()
		{
		}
	}

	public class Dialog : IDialogInterface
	{
		internal string Title, Message, Positive, Negative;
		internal View View;
		internal EventHandler<DialogClickEventArgs> OnPositive, OnNegative;
		internal IDialogInterfaceOnDismissListener DismissListener;
		bool dismissed;

		public void Show() => Device.Dialogs.Add(this);

		public void Dismiss()
		{
			if (dismissed)
				return;
			dismissed = true;
			Device.Dialogs.Remove(this);
			DismissListener?.OnDismiss(this);
		}

		internal void Press(bool positive)
		{
			(positive ? OnPositive : OnNegative)?.Invoke(this, new DialogClickEventArgs());
			Dismiss();
		}
	}

	public class AlertDialog : Dialog
	{
		public class Builder
		{
			readonly AlertDialog dialog = new AlertDialog();

			/// <summary>
			/// The context and theme are ignored in this stub; Android styles the dialog with the
			/// theme.
			/// </summary>
			public Builder(Context context, int themeResId)
			{
			}

			public Builder SetTitle(string title) => With(() => dialog.Title = title);

			public Builder SetMessage(string message) => With(() => dialog.Message = message);

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => With(() => (dialog.Positive, dialog.OnPositive) = (text, handler));

			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => With(() => dialog.DismissListener = listener);

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}

			Builder With(Action set)
			{
				set();
				return this;
			}
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		public Resources Resources => Device.Resources;

		public Resources.Theme Theme { get; } = new Resources.Theme();

		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public PackageManager PackageManager { get; } = new PackageManager();

		public string PackageName => Device.Manifest["package"];

		public Java.IO.File FilesDir => new Java.IO.File(Device.FilesDir);

		public AssetManager Assets { get; } = new AssetManager();

		public Stream OpenFileOutput(string name, FileCreationMode mode) => File.Create(Path.Combine(Device.FilesDir, name));

		/// <summary>
		/// Only prints the intent, whereas Android launches the matching activity.
		/// </summary>
		public void StartActivity(Intent intent) => Device.Print(intent.ToString());
	}

	public class ContentResolver
	{
	}

	public class ComponentName
	{
	}

	public enum FileCreationMode
	{
		WorldReadable
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 1,
		ClearWhenTaskReset = 2
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";
		readonly string action;
		Android.Net.Uri data;
		string type;

		public Intent(string action) => this.action = action;

		/// <summary>
		/// The flags are ignored here, unlike Android, which adds them to the intent.
		/// </summary>
		public Intent AddFlags(ActivityFlags flags) => this;

		public Intent SetData(Android.Net.Uri data)
		{
			this.data = data;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			this.type = type;
			return SetData(data);
		}

		/// <summary>
		/// Returns a component for any view intent and null otherwise, without checking installed
		/// apps, whereas Android asks the package manager for a matching activity.
		/// </summary>
		public ComponentName ResolveActivity(PackageManager pm) => action == ActionView ? new ComponentName() : null;

		public override string ToString() => "intent: " + action + (data == null ? "" : " data=" + data) + (type == null ? "" : " type=" + type);
	}

	public interface IDialogInterface
	{
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Portrait
	}

	public enum PackageInfoFlags
	{
	}

	public enum Permission
	{
		Granted
	}

	public class PackageInfo
	{
		public string VersionName;
		public int VersionCode;
	}

	public class PackageManager
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = Device.Manifest["versionName"], VersionCode = int.Parse(Device.Manifest["versionCode"]) };
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public int GetInteger(int id) => Device.Int(Device.Value("integer", id));

		/// <summary>
		/// Keeps the number and drops the unit, so "16sp" gives 16; Android converts dp and sp to
		/// pixels using the display density.
		/// </summary>
		public float GetDimension(int id) => float.Parse(Regex.Match(Device.Value("dimen", id), @"[\d.]+").Value, CultureInfo.InvariantCulture);

		public class Theme
		{
			public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray((Attrs)set, attrs);
		}
	}

	public class TypedArray
	{
		readonly Attrs set;
		readonly int[] attrs;

		internal TypedArray(Attrs set, int[] attrs) => (this.set, this.attrs) = (set, attrs);

		public int GetResourceId(int index, int defValue) => Get(index) is string v ? Device.Ref(v) : defValue;

		public int GetColor(int index, int defValue) => Get(index) is string v ? (int)(Convert.ToUInt32(v.Substring(1), 16) | (v.Length == 7 ? 0xFF000000 : 0)) : defValue;

		public int GetInteger(int index, int defValue) => Get(index) is string v ? Device.Int(v) : defValue;

		public bool GetBoolean(int index, bool defValue) => Get(index) is string v ? bool.Parse(v) : defValue;

		public void Recycle()
		{
		}

		string Get(int index) => set[Device.Name("attribute", attrs[index])];
	}

	public class AssetManager
	{
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
	}
}

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		M = 23
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at M (23) here; Android reports the device's API level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}

	public class Bundle
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void PutBoolean(string key, bool value) => values[key] = value;

		public void PutInt(string key, int value) => values[key] = value;

		/// <summary>
		/// A missing key throws here; Android's Bundle returns false, or 0 for GetInt.
		/// </summary>
		public bool GetBoolean(string key) => (bool)values[key];

		public int GetInt(string key) => (int)values[key];
	}
}

namespace Android.Net
{
	public class Uri
	{
		readonly string text;

		Uri(string text) => this.text = text;

		public static Uri Parse(string uriString) => new Uri(uriString);

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.FullPath);

		public override string ToString() => text;
	}
}

namespace Android.Provider
{
	public class Settings
	{
		public class Secure
		{
			public const string LocationMode = "location_mode";
			public const int LocationModeOff = 0;

			/// <summary>
			/// Ignores the resolver and the setting name, and returns 3 or 0 depending on
			/// Device.Location; Android reads the named setting.
			/// </summary>
			public static int GetInt(ContentResolver resolver, string name) => Device.Location ? 3 : 0;
		}
	}
}

namespace Android.Runtime
{
	public interface IJavaObject
	{
	}
}

namespace Java.Lang
{
	public class Object : Android.Runtime.IJavaObject, IDisposable
	{
		public void Dispose()
		{
		}
	}
}

namespace Java.IO
{
	public class File
	{
		internal readonly string FullPath;

		internal File(string path) => FullPath = path;

		public File(File dir, string name) : this(System.IO.Path.Combine(dir.FullPath, name))
		{
		}

		public string Name => System.IO.Path.GetFileName(FullPath);

		public bool Exists() => System.IO.File.Exists(FullPath);
	}
}
