// Stands in for the Android support library, Xamarin.Forms' Android platform, Plugin.CurrentActivity and
// the Android side of Plugin.FirebasePushNotification (Firebase for this phone).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.FirebasePushNotification.Abstractions;

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            public Builder(Context context)
            {
                MContext = context;
            }

            public Context MContext { get; }
            public string Title { get; private set; }
            public string Text { get; private set; }

            public Builder SetContentTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                Text = text;
                return this;
            }
        }
    }

    public static class ActivityCompat
    {
        /// <summary>
        /// Every requested permission is granted at once, with no dialog and no result callback,
        /// unlike Android, which asks the user and reports the outcome later.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
                Android.App.Application.Current.GrantedPermissions.Add(permission);
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            Android.App.Application.Current.GrantedPermissions.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored; the only work done is installing the MainThread queue as the
        /// synchronization context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle) => MainThread.Install();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool paused;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
                application.SendResume();
        }
    }
}

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivity Current { get; } = new CurrentActivity();
    }

    public class CurrentActivity
    {
        public Activity Activity { get; set; }
        public Context AppContext => Android.App.Application.Context;
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        static IPushNotificationHandler handler;

        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }
        public IList<string> Topics { get; } = new List<string>();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        static FirebasePushNotificationManager Current => (FirebasePushNotificationManager)CrossFirebasePushNotification.Current;

        public void Subscribe(string topic) => Topics.Add(topic);

        /// <summary>
        /// Only the handler is kept and a fresh manager installed; the context and every flag are
        /// ignored, so no token is requested and no notification channel is created, unlike the
        /// plugin.
        /// </summary>
        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            handler = pushNotificationHandler;
            CrossFirebasePushNotification.Current = new FirebasePushNotificationManager();
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            if (intent?.Extras == null || intent.Extras.Count == 0)
                return;
            handler.OnOpened(new NotificationResponse());
            Current.OnNotificationOpened?.Invoke(Current, new FirebasePushNotificationResponseEventArgs(intent.Extras, null));
        }

        public static string IssueToken()
        {
            var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "firebase-token");
            if (File.Exists(file))
                return null;
            var token = Guid.NewGuid().ToString("N");
            File.WriteAllText(file, token);
            Current.OnTokenRefresh?.Invoke(Current, new FirebasePushNotificationTokenEventArgs(token));
            return token;
        }

        public static void Receive(IDictionary<string, object> data)
        {
            handler.OnReceived(data);
            Current.OnNotificationReceived?.Invoke(Current, new FirebasePushNotificationDataEventArgs(data));
        }
    }
}
