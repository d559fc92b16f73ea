/*
 * Shows an explanatory dialog for location setup on Android 6.0 and later. If location services
 * are off, it sends the user to the location settings screen. If the fine-location runtime
 * permission is missing, it asks for it. Each dialog's follow-up runs from a dismiss listener, so
 * it fires however the dialog closes. The permission request carries RESULT_REFRESH_CONFIGS, which
 * the activity must match in its permission-result callback to act on the answer.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using SmartTouch.Core;
using System;

namespace SmartTouch.Droid
{
    public class AppPermission
    {
        public static void RequestLocation_Android6(Activity context)
        {
            // Below API 23 (M) the method returns without checking anything.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return;
            }

            int mode = Settings.Secure.GetInt(context.ContentResolver, Settings.Secure.LocationMode);

            // Services being off is checked first, and the permission branch runs only when some
            // location mode is on, so one call shows at most one dialog.
            if (mode == Settings.Secure.LocationModeOff)
            {
                AlertDialog.Builder serviceAlert = AppPermission.CreateAlert(context, Localization.LocationPopupServiceTitle, Localization.LocationPopupServiceText);
                // The OK handler does nothing itself. The settings screen opens from the dismiss
                // listener, which also runs when the dialog is closed with Back or by tapping
                // outside it.
                serviceAlert.SetPositiveButton(Localization.Ok, (sender, e) => { }).SetOnDismissListener(new AppPermission.ActionDismissListener(delegate ()
                {
                    Intent intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
                    context.StartActivity(intent);
                }));
                serviceAlert.Show();
            }
            else if (PermissionChecker.CheckSelfPermission(context, Manifest.Permission.AccessFineLocation) != (int)Permission.Granted)
            {
                AlertDialog.Builder permissionAlert = AppPermission.CreateAlert(context, Localization.LocationPopupRuntimePermissionTitle, Localization.LocationPopupRuntimePermissionText);
                permissionAlert.SetPositiveButton(Localization.Ok, (sender, e) => { }).SetOnDismissListener(new AppPermission.ActionDismissListener(delegate ()
                {
                    // The user's answer arrives in the activity's OnRequestPermissionsResult with
                    // request code 4098.
                    context.RequestPermissions(new string[]
                    {
                        Manifest.Permission.AccessFineLocation
                    }, RESULT_REFRESH_CONFIGS);
                }));
                permissionAlert.Show();
            }
        }

        private static AlertDialog.Builder CreateAlert(Context context, string title, string message)
        {
            
            // Returns the builder rather than a dialog so callers can add buttons and listeners
            // before calling Show.
            AlertDialog.Builder builder = new AlertDialog.Builder(context, Android.Resource.Style.ThemeHolo);
            builder.SetTitle(title);
            builder.SetMessage(message);
            return builder;
        }

        private static int RESULT_REFRESH_CONFIGS = 4098;

        /// <summary>
        /// Derives from Java.Lang.Object so a managed delegate can be handed to the Java dialog as
        /// a listener. The stored action runs on every OnDismiss callback.
        /// </summary>
        private sealed class ActionDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener, IJavaObject, IDisposable
        {
            public ActionDismissListener(Action action)
            {
                this.action = action;
            }
            public void OnDismiss(IDialogInterface dialog)
            {
                this.action();
            }
            private readonly Action action;
        }
    }
}
