// Stands in for Mono.Android on this machine: the Android and Java members that the Droid files call, on the phone's storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Graphics;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// This stub gives fixed metrics of 2160 by 1080 pixels at density 3 on any machine, unlike
        /// Android, which reports the device's display.
        /// </summary>
        public int HeightPixels => 2160;
        public int WidthPixels => 1080;
        public float Density => 3f;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// Every lookup gives 0 here, the value Android returns only for a resource it cannot find.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => 0;

        /// <summary>
        /// Any id throws ArgumentException in this stub, whereas Android returns the string for a
        /// defined id and throws Resources.NotFoundException otherwise.
        /// </summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => throw new ArgumentException("no string resource " + id);
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        /// <summary>
        /// The name comes from the assembly here, not from the package named in the app's manifest
        /// as on Android.
        /// </summary>
        public string PackageName => GetType().Assembly.GetName().Name;

        public object GetSystemService(string name) => name == NotificationService ? Android.App.Application.Current.Notifications : null;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
    }

    public class Intent
    {
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, object> { }

    public enum BuildVersionCodes
    {
        JellyBean = 16,
        O = 26,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API 28, unlike Android, which gives the device's version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "sdcard"));
    }
}

namespace Android.Net
{
    public class Uri { }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => new Android.Net.Uri();
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public string Path { get; internal set; }
        public byte[] Bytes { get; internal set; }
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public int InSampleSize { get; set; }
        }

        /// <summary>
        /// Options are ignored and the bytes are kept undecoded, so any existing file gives a
        /// Bitmap, where Android returns null for a file it cannot decode as an image.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? new Bitmap { Path = pathName, Bytes = File.ReadAllBytes(pathName) } : null;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
            Current = this;
        }

        public static Context Context => Current;
        internal static Application Current { get; private set; }
        public NotificationManager Notifications { get; } = new NotificationManager();
        public IList<string> GrantedPermissions { get; } = new List<string>();

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) => callbacks.ToList().ForEach(call);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public string LocalClassName => GetType().FullName;

        public void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void Start() => OnStart();

        public void Resume() => OnResume();

        public void Pause() => OnPause();

        public void Stop() => OnStop();

        public void NewIntent(Intent intent) => OnNewIntent(intent);

        protected virtual void OnCreate(Bundle savedInstanceState) => Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnResume() => Dispatch(c => c.OnActivityResumed(this));

        protected virtual void OnPause() => Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnNewIntent(Intent intent) { }

        void Dispatch(Action<Application.IActivityLifecycleCallbacks> call) => Application.Current.Dispatch(call);
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored in this stub.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }

    public class NotificationManager
    {
        public IList<Notification> Posted { get; } = new List<Notification>();

        public void Notify(int id, Notification notification)
        {
            Posted.Remove(Posted.FirstOrDefault(n => n.Id == id));
            notification.Id = id;
            Posted.Add(notification);
        }
    }

    public class Notification
    {
        public int Id { get; internal set; }
        public int SmallIcon { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public bool AutoCancel { get; private set; }
        public NotificationDefaults Defaults { get; private set; }
        public Android.Net.Uri Sound { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public Style Styled { get; private set; }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetSmallIcon(int icon) => Set(() => notification.SmallIcon = icon);
            public Builder SetContentTitle(string title) => Set(() => notification.Title = title);
            public Builder SetContentText(string text) => Set(() => notification.Text = text);
            public Builder SetAutoCancel(bool autoCancel) => Set(() => notification.AutoCancel = autoCancel);
            public Builder SetDefaults(NotificationDefaults defaults) => Set(() => notification.Defaults = defaults);
            public Builder SetSound(Android.Net.Uri sound) => Set(() => notification.Sound = sound);
            public Builder SetContentIntent(PendingIntent intent) => Set(() => notification.ContentIntent = intent);
            public Builder SetStyle(Style style) => Set(() => notification.Styled = style);
            public Notification Build() => notification;

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }

        public abstract class Style { }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }

        public class BigPictureStyle : Style
        {
            public Bitmap Picture { get; private set; }
            public string SummaryText { get; private set; }

            public BigPictureStyle BigPicture(Bitmap picture)
            {
                Picture = picture;
                return this;
            }

            public BigPictureStyle SetSummaryText(string text)
            {
                SummaryText = text;
                return this;
            }
        }
    }
}

namespace Java.Lang
{
    public class Object { }

    public class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Java.Util
{
    public class UnknownFormatConversionException : Exception { }
}

namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string AbsolutePath => Path.GetFullPath(path);

        public bool Exists() => Directory.Exists(path) || System.IO.File.Exists(path);

        /// <summary>
        /// This returns true whenever the folder exists afterwards, even if it was already there,
        /// unlike Java, whose mkdirs returns false when it creates nothing.
        /// </summary>
        public bool Mkdirs() => Directory.CreateDirectory(path).Exists;

        public override string ToString() => path;
    }
}
