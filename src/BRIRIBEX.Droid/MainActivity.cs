/*
 * Hosts the Xamarin.Forms app as its single launcher activity. It passes launch and re-delivered
 * intents to the Firebase push plugin so that tapped notifications are processed. OnCreate records
 * the screen size for App and then requests storage access. The static status field is written by
 * MainApplication's lifecycle callbacks.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Media;
using Android.Support.V4.App;
using Plugin.FirebasePushNotification;
using Java.Util;
using Java.Lang;
using Android;
namespace BRIRIBEX.Droid
{
    [Activity(Label = "Foto Anzeiger", Icon = "@drawable/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Holds "foreground" or "background", as set by MainApplication.
        /// </summary>
        public static string status = null;
        protected override void OnCreate(Bundle bundle)
        {
            // These layout resources are assigned before base.OnCreate, so the Forms activity can
            // use them when it sets itself up.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            base.OnCreate(bundle);
            // Converts pixels to density-independent units, truncating the result: 1920 px at
            // density 3.0 gives 640.
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());



            // Handles the intent that started the activity, such as a tapped notification.
            FirebasePushNotificationManager.ProcessIntent(this, this.Intent, true);




            Permission();

        }

        /// <summary>
        /// Requests read and write external storage separately, each only if it is not yet granted,
        /// with the same request code 9. The activity comes from CrossCurrentActivity, which
        /// MainApplication keeps updated.
        /// </summary>
        public void Permission()
        {
            var mContext = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext;
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            var requestId = 9; // an arbitrary request code.

            if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(mContext, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                Android.Support.V4.App.ActivityCompat.RequestPermissions(
                activity,
                new string[] { Android.Manifest.Permission.ReadExternalStorage },
                requestId);
            };

            if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(mContext, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                Android.Support.V4.App.ActivityCompat.RequestPermissions(
                activity,
                new string[] { Android.Manifest.Permission.WriteExternalStorage },
                requestId);
            }
        }


        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Needed because ClearTop on a notification tap re-delivers the intent here instead of
            // creating a new activity.
            FirebasePushNotificationManager.ProcessIntent(this, intent, true);

        }


        protected override void OnResume()
        {
            base.OnResume();
        }
        private string token1 = "";

    }
}
