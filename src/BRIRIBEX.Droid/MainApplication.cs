/*
 * Sets up the app process. It registers the push handler, sets the default notification channel on
 * Android O and later, and listens to every activity's lifecycle. The callbacks keep
 * CrossCurrentActivity pointing at the newest active activity and flip MainActivity.status between
 * "foreground" and "background".
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace BRIRIBEX.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application,
    Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android uses this handle constructor to create the managed Application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering before initializing the plugin lets later activity callbacks reach this
            // class.
            RegisterActivityLifecycleCallbacks(this);

            MainActivity.status = "foreground";
            // Every received push is routed to a DefaultPushNotificationHandler instance.
            FirebasePushNotificationManager.Initialize(this, new DefaultPushNotificationHandler(), false,true,true);


            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            MainActivity.status = "background";
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            MainActivity.status = "foreground";
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// Destroying a SplashScreen activity keeps the status at foreground. Any other activity
        /// changes it only if it is the current one, so an older activity being torn down does not
        /// mark the app as backgrounded.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
            if(activity.LocalClassName.Contains("SplashScreen"))
            {
                MainActivity.status = "foreground";
            }
            else if (CrossCurrentActivity.Current.Activity == activity)
            {
                MainActivity.status = "background";
            }
        }

        public void OnActivityPaused(Activity activity)
        {
            MainActivity.status = "background";
        }

        public void OnActivityResumed(Activity activity)
        {
            MainActivity.status = "foreground";
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            MainActivity.status = "foreground";
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// Take A starting B: A pauses (background), B starts and resumes (foreground), then A
        /// stops. Since current is now B, the status stays foreground.
        /// </summary>
        public void OnActivityStopped(Activity activity)
        {
            if (CrossCurrentActivity.Current.Activity == activity)
                MainActivity.status = "background";
        }
    }
}
