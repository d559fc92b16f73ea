/*
 * Opens external content from the app: the bundled disclaimer PDF in whatever viewer is installed,
 * and the vendor web site in a browser. IsIntentCanBeHandled checks for a matching activity before
 * one is started.
 */
using Android.App;
using Android.Content;
using Android.Net;

namespace SmartTouch.Droid
{
    public static class FlowManager
    {
        const string DisclaimerPdfFileName = "disclaimer.pdf";
        const string HapticTouchUrlAndWwwSite = "http://www.vendor-site.example";

        public static bool OpenDisclaimer(Context context)
        {
            // The asset is copied to a real file first, so that it can be passed to the viewer as
            // a file URI.
            var file = PdfUtils.CopyLegal(context, DisclaimerPdfFileName);

            var intent = new Intent(Android.Content.Intent.ActionView);

            // NewTask lets the intent be started from a context that is not an activity.
            intent.AddFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            intent.SetDataAndType(Uri.FromFile(file), "application/pdf");

            // When no installed app handles PDFs, nothing is started and the method returns false.
            var canStart = intent.IsIntentCanBeHandled();

            if (canStart)
            {
                context.StartActivity(intent);
            }

            return canStart;
        }

        public static void OpenSite(Context context)
        {
            var intent = new Intent(Android.Content.Intent.ActionView).AddFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask)
                                                                      .SetData(Uri.Parse(HapticTouchUrlAndWwwSite));

            context.StartActivity(intent);
        }

        public static bool IsIntentCanBeHandled(this Intent intent)
        {
            return intent.ResolveActivity(App.AppContext.PackageManager) != null;
        }
    }
}
