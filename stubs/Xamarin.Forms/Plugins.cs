// Stands in for the cross-platform face of Plugin.Multilingual, Plugin.DeviceInfo and Plugin.FirebasePushNotification.
using System;
using System.Collections.Generic;
using System.Globalization;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static Multilingual Current { get; } = new Multilingual();
    }

    public class Multilingual
    {
        public CultureInfo DeviceCultureInfo => CultureInfo.CurrentUICulture;
        public CultureInfo CurrentCultureInfo { get; set; } = CultureInfo.CurrentUICulture;
    }
}

namespace Plugin.DeviceInfo
{
    public enum Platform
    {
        Android,
    }

    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }

    public class DeviceInfo
    {
        /// <summary>
        /// Always reports Android, the only value the enum has, whatever the host runs on.
        /// </summary>
        public Platform Platform => Platform.Android;
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; set; }
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    public interface IFirebasePushNotification
    {
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        void Subscribe(string topic);
    }

    public interface IPushNotificationHandler
    {
        void OnError(string error);
        void OnOpened(NotificationResponse response);
        void OnReceived(IDictionary<string, object> parameters);
    }

    public class NotificationResponse { }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier) : base(data)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
