/*
 * Turns incoming push payloads into system notifications. OnReceived pulls the title, text and
 * image URL out of the payload, fills in fallback strings, and passes them to noti. noti builds a
 * notification that opens MainActivity when tapped. If an image URL is given, it downloads the
 * image, saves it to external storage and shows it decoded. The instance counter inc gives each
 * posted notification its own id. ResolveLocalizedParameters can replace a builder's title and
 * body with app string resources named in the payload.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Net;
using Java.Util;
using Java.Lang;
using Java.IO;
using System.Net.Http;
using System.IO;
using System.Text;
namespace BRIRIBEX.Droid
{
    public class DefaultPushNotificationHandler : IPushNotificationHandler
    {

        public const string DomainTag = nameof(DefaultPushNotificationHandler);

        /// <summary>
        /// Payload keys; OnReceived reads TitleKey, TextKey and image_url_key.
        /// </summary>
        public const string TitleKey = "title";
        public const string TextKey = "text";
        public const string SubtitleKey = "subtitle";
        public const string MessageKey = "message";
        public const string BodyKey = "body";
        public const string AlertKey = "alert";

        public const string IdKey = "id";
        public const string TagKey = "tag";
        public const string ActionKey = "click_action";

        public const string CategoryKey = "category";
        public const string SilentKey = "silent";
        public const string ActionNotificationIdKey = "action_notification_id";
        public const string ActionNotificationTagKey = "action_notification_tag";
        public const string ActionIdentifierKey = "action_identifier";
        public const string ColorKey = "color";
        public const string IconKey = "icon";
        public const string image_url_key = "img_url";
        public const string SoundKey = "sound";

        public const string PriorityKey = "priority";
        public const string ChannelIdKey = "android_channel_id";
        /// <summary>
        /// Notification id for the next Notify call; it starts at 0 for each handler instance and
        /// goes up by one per posted notification, so a new notification does not replace an
        /// earlier one.
        /// </summary>
        int inc = 0;

        public void OnOpened(NotificationResponse response)
        {
        }

        /// <summary>
        /// A missing title or text becomes "Receiving app". A missing image leaves img null, which
        /// tells noti to skip the picture path.
        /// </summary>
        public async void OnReceived(IDictionary<string, object> parameters)
        {
            parameters.TryGetValue(TitleKey, out var title);
            parameters.TryGetValue(TextKey, out var text);
            parameters.TryGetValue(image_url_key, out var image);
            string title_string = "";
            // This initial value is always replaced, because one of the two branches below assigns
            // text_string.
            string text_string = "Receiving app Text";
            string img = "";
            if (title == null)
            {
                title_string = "Receiving app";
            }
            else
            {
                title_string = title.ToString();
            }
            if (text == null)
            {
                text_string = "Receiving app";
            }
            else
            {
                text_string = text.ToString();
            }
            if (image == null)
            {
                img = null;
            }
            else
            {
                img = image.ToString();
            }

            noti(title_string, text_string, img);
        }

        /// <summary>
        /// Applies the payload's optional title_loc_key and body_loc_key. Each names a string
        /// resource, which is formatted with the matching *_loc_args array and set as the content
        /// title or text. If the lookup returns null, whatever the builder already holds stays in
        /// place.
        /// </summary>
        void ResolveLocalizedParameters(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {

            string getLocalizedString(string name, string[] arguments)
            {
                var context = notificationBuilder.MContext;
                var resources = context.Resources;
                // Looks the resource up by name, e.g. "greeting" resolves to the id of
                // R.string.greeting in this app's package.
                var resourceId = resources.GetIdentifier(name, "string", context.PackageName);



                // Null arguments are dropped and the rest are wrapped as Java strings for the
                // format call. If the args value was not a string[], the "as" cast yields null and
                // an empty array is passed instead.
                Java.Lang.Object[] locArgs = arguments?.Where(it => it != null).Select(it => new Java.Lang.String(it)).Cast<Java.Lang.Object>().ToArray();
                try
                {
                    return resources.GetString(resourceId, locArgs ?? new Java.Lang.Object[0]);
                }
                catch (Java.Util.UnknownFormatConversionException ex)
                {
                    return null;
                }
            }

            if (parameters.TryGetValue("title_loc_key", out var titleLocKey))
            {
                parameters.TryGetValue("title_loc_args", out var titleLocArgs);

                var localizedTitle = getLocalizedString(titleLocKey.ToString(), titleLocArgs as string[]);

                if (localizedTitle != null)
                {
                    notificationBuilder.SetContentTitle(localizedTitle);
                }
            }

            if (parameters.TryGetValue("body_loc_key", out var bodyLocKey))
            {
                parameters.TryGetValue("body_loc_args", out var bodyLocArgs);

                var localizedBody = getLocalizedString(bodyLocKey.ToString(), bodyLocArgs as string[]);

                if (localizedBody != null)
                {
                    notificationBuilder.SetContentText(localizedBody);
                }
            }
        }

        public void OnError(string error)
        {
        }

        public virtual void OnBuildNotification(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
        }

        /// <summary>
        /// Posts one notification. Any exception is swallowed. If the failed attempt had an image,
        /// noti calls itself once with a null path, so a bad download or decode still yields a
        /// text-only notification.
        /// </summary>
        public async void noti(string title, string text, string img_path)

        {

            try
            {
                var context = global::Android.App.Application.Context;
                var intent = new Intent(context, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // OneShot makes the tap intent usable once. ClearTop brings an existing
                // MainActivity to the front, where OnNewIntent hands it to the push plugin.
                var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.OneShot);



                var notificationBuilder = new Notification.Builder(context)
                    .SetSmallIcon(Resource.Drawable.ic_action_name)
                      .SetContentTitle(title)
                      .SetContentText(text)
                       .SetAutoCancel(true)
                    .SetDefaults(NotificationDefaults.Sound)
                      .SetContentIntent(pendingIntent);


                // This replaces the Sound-only default set in the chain above with sound plus
                // vibration.
                notificationBuilder.SetDefaults(Android.App.NotificationDefaults.Sound | Android.App.NotificationDefaults.Vibrate);
                notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));




                if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean)
                {
                    Notification.BigTextStyle bigTextStyle = new Notification.BigTextStyle();
                    // Overrides ContentText in the big form of the template.
                    bigTextStyle.BigText(text);
                    notificationBuilder.SetStyle(bigTextStyle);
                }

                // When an image is present, the BigPictureStyle set below is the last SetStyle
                // call, so it replaces the big-text style. The text then appears only as the
                // summary.
                if (img_path != null)
                {
                    byte[] bytes = null;



                    Notification.BigPictureStyle picStyle = new Notification.BigPictureStyle();

                    BitmapFactory.Options options = new BitmapFactory.Options();
                    // A sample size of 2 halves width and height: a 2000x1000 image decodes to
                    // 1000x500, a quarter of the pixels.
                    options.InSampleSize = 2;
                    // Takes the part after the last slash, e.g. "pics/cat.jpg" gives "cat.jpg".
                    // With no slash, LastIndexOf returns -1, so the whole string is used. Images
                    // with the same name overwrite each other's file.
                    string name = img_path.Substring(img_path.LastIndexOf('/') + 1);

                    using (var client = new HttpClient())
                    {
                        bytes = await client.GetByteArrayAsync(img_path);


                    }
                    // Saving under external storage depends on the storage permissions that
                    // MainActivity.Permission requests.
                    var file = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/Receiving/media/image");

                    if (!file.Exists())
                    {
                        file.Mkdirs();
                    }
                    var path = file.ToString();
                    var pathNew = System.IO.Path.Combine(path, name);
                    System.IO.File.WriteAllBytes(pathNew, bytes);
                    picStyle.BigPicture(BitmapFactory.DecodeFile(pathNew, options));
                    picStyle.SetSummaryText(text);
                    notificationBuilder.SetStyle(picStyle);

                }
                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager.Notify(inc, notificationBuilder.Build());
                inc++;
            }

            catch (System.Exception ex)
            {
                if (img_path != null)
                    noti(title, text, null);
            }
        }

    }


}
