// Stand-in for the Android device and system that run the app: launch and lifecycle, the UI looper, resources and layouts, and the user's input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Talralor.BleLibrary;

namespace AndroidHost
{
	class Attrs : IAttributeSet
	{
		readonly XElement element;

		public Attrs(XElement element) => this.element = element;

		public string this[string name] => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
	}

	public static class Device
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly StringBuilder output = new StringBuilder();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, string> names = new Dictionary<string, string>(), values = new Dictionary<string, string>();
		static Thread ui;
		static Assembly app;
		static bool paused;
		internal static readonly Resources Resources = new Resources();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly HashSet<string> Granted = new HashSet<string>();
		internal static bool Location = true;
		internal static Attrs Manifest;
		internal static string FilesDir;
		internal static Activity Activity;
		internal static ViewPager Pager;

		public static SmartTouchLuminaire Luminaire { get; private set; }

		static IEnumerable<Fragment> Fragments => ((AppCompatActivity)Activity).SupportFragmentManager.Fragments;

		public static void Start()
		{
			Luminaire = new SmartTouchLuminaire();
			Bluetooth.Devices.Add(Luminaire);
			var main = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").SelectMany(Types).First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			app = main.Assembly;
			foreach (var kind in app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested).GetNestedTypes())
				foreach (var field in kind.GetFields().Where(f => f.FieldType == typeof(int)))
				{
					var key = (kind.Name == "Dimension" ? "dimen" : kind.Name.ToLowerInvariant()) + "/";
					var id = (int)field.GetValue(null);
					ids[key + field.Name] = id;
					names[key + id] = field.Name;
				}
			foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml"))
				foreach (var e in XDocument.Load(file).Root.Elements())
					values[e.Name.LocalName + "/" + new Attrs(e)["name"]] = e.Value;
			Manifest = new Attrs(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root);
			FilesDir = Directory.CreateTempSubdirectory("files").FullName;
			ui = new Thread(Loop) { IsBackground = true };
			ui.Start();
			OnUi(() =>
			{
				var application = (Application)Activator.CreateInstance(app.GetTypes().First(t => t.IsDefined(typeof(ApplicationAttribute))));
				Application.Context = application;
				application.OnCreate();
				Activity = (Activity)Activator.CreateInstance(main);
				Activity.OnCreate(null);
				Resume();
			});
		}

		public static string Execute(string line)
		{
			var result = "";
			OnUi(() =>
			{
				lock (output)
					output.Clear();
				try
				{
					Run(line.Trim().Split(' ', 3));
				}
				finally
				{
					lock (output)
						result = output.ToString();
				}
			});
			return result;
		}

		static void Run(string[] words)
		{
			var arg = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "screen":
					Print("page " + Pager.CurrentItem);
					Show(Pager.Children[Pager.CurrentItem]);
					if (Dialogs.LastOrDefault() is Dialog dialog)
					{
						Print("dialog: " + dialog.Title);
						if (dialog.Message != null)
							Print(dialog.Message);
						Show(dialog.View);
						Print("buttons: " + string.Join(" | ", new[] { dialog.Positive, dialog.Negative }.Where(b => b != null)));
					}
					break;
				case "tap":
				case "longtap":
				case "type":
				case "seek":
					var view = new[] { Dialogs.LastOrDefault()?.View, Pager.Children[Pager.CurrentItem] }.SelectMany(r => Walk(r, 0, false)).FirstOrDefault(v => ids.TryGetValue("id/" + arg, out var id) && v.View.Id == id).View;
					if (view == null)
						Print("no view " + arg);
					else if (words[0] == "tap")
						view.PerformClick();
					else if (words[0] == "longtap")
						view.PerformLongClick();
					else if (words[0] == "type")
						((TextView)view).Text = words.Length > 2 ? words[2] : "";
					else
						((SeekBar)view).SetProgress(int.Parse(words[2]), true);
					break;
				case "swipe":
					Swipe(arg == "up" ? 1500 : 400, arg == "up" ? 400 : 1500);
					break;
				case "dialog":
					if (Dialogs.Count == 0)
						Print("no dialog");
					else
						Dialogs.Last().Press(arg == "positive");
					break;
				case "pause":
					if (!paused)
						Pause();
					break;
				case "resume":
					if (paused)
						Resume();
					break;
				case "location":
					Location = arg == "on";
					break;
				case "bluetooth":
					Bluetooth.On = arg == "on";
					break;
				case "luminaire":
					if (arg == "show")
						Print(Luminaire.Show());
					else
					{
						if (arg != "away")
							Luminaire.Busy = arg == "busy";
						Luminaire.InRange = arg != "away";
					}
					break;
				case "quit":
					if (!paused)
						Pause();
					foreach (var fragment in Fragments)
					{
						fragment.OnDestroyView();
						fragment.OnDestroy();
					}
					Activity.OnDestroy();
					Directory.Delete(FilesDir, true);
					break;
				default:
					Print("unknown command: " + string.Join(" ", words));
					break;
			}
		}

		static void Resume()
		{
			paused = false;
			Activity.OnResume();
			foreach (var fragment in Fragments)
				fragment.OnResume();
		}

		static void Pause()
		{
			paused = true;
			foreach (var fragment in Fragments)
				fragment.OnPause();
			Activity.OnPause();
		}

		static void Show(View root)
		{
			foreach (var (view, depth) in Walk(root, 0, false))
				Print(new string(' ', 2 * depth) + view.GetType().Name + (names.TryGetValue("id/" + view.Id, out var name) ? " #" + name : "") + view switch
				{
					TextView text => " \"" + text.Text + "\"",
					SeekBar seekBar => " " + seekBar.Progress + "/" + seekBar.Max,
					ImageView image => " alpha=" + image.Alpha.ToString("0.00", CultureInfo.InvariantCulture),
					_ => ""
				});
		}

		static void Swipe(float fromY, float toY)
		{
			var down = new MotionEvent(MotionEventActions.Down, 540, fromY);
			Pager.OnInterceptTouchEvent(down);
			if (!Pager.OnTouchEvent(down))
				return;
			for (var i = 1; i <= 5; i++)
				Pager.OnTouchEvent(new MotionEvent(MotionEventActions.Move, 540, fromY + (toY - fromY) * i / 5));
			Pager.OnTouchEvent(new MotionEvent(MotionEventActions.Up, 540, toY));
		}

		internal static IEnumerable<(View View, int Depth)> Walk(View view, int depth, bool all)
		{
			if (view == null || !all && view.Visibility != ViewStates.Visible)
				yield break;
			yield return (view, depth);
			if (view is ViewGroup group)
				foreach (var child in group.Children)
					foreach (var item in Walk(child, depth + 1, all))
						yield return item;
		}

		internal static View Inflate(Context context, int layout) => Make(context, XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Name("layout", layout) + ".xml")).Root);

		static View Make(Context context, XElement element)
		{
			var tag = element.Name.LocalName;
			// An unqualified tag that is not found becomes a plain View in this stub, whereas
			// Android's inflater throws InflateException for a class it cannot find.
			var type = tag.Contains('.') ? app.GetType(tag) : typeof(View).Assembly.GetType("Android.Widget." + tag) ?? typeof(View);
			var view = (View)Activator.CreateInstance(type, context, new Attrs(element));
			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Make(context, child));
			return view;
		}

		internal static int Ref(string reference) => ids[reference.TrimStart('@', '+')];

		internal static string Name(string kind, int id) => names[kind + "/" + id];

		internal static string Value(string kind, int id) => values[kind + "/" + Name(kind, id)];

		internal static int Int(string text) => text[0] == '@' ? Resources.GetInteger(Ref(text)) : int.Parse(text);

		internal static void Print(string text)
		{
			lock (output)
				output.AppendLine(text);
			Console.WriteLine(text);
		}

		internal static void RunOnUi(Action action)
		{
			if (Thread.CurrentThread == ui)
				action();
			else
				queue.Add(action);
		}

		static void OnUi(Action action)
		{
			var done = new ManualResetEventSlim();
			queue.Add(() =>
			{
				try
				{
					action();
				}
				finally
				{
					done.Set();
				}
			});
			done.Wait();
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new Looper());
			foreach (var action in queue.GetConsumingEnumerable())
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
		}

		static IEnumerable<Type> Types(string file)
		{
			try
			{
				return Assembly.Load(AssemblyName.GetAssemblyName(file)).GetTypes();
			}
			catch (Exception)
			{
				return Type.EmptyTypes;
			}
		}

		class Looper : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
		}
	}
}
