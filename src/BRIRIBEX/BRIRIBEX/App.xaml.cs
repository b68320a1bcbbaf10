/*
 * Chooses the first page from locally stored login data and hooks up Firebase push notifications.
 * The constructor opens a SQLite connection and creates the token and login tables if they are
 * missing. It then reads the last login row's username into Value: an empty name opens the login
 * page, and any other name opens a navigation page. OnStart saves each refreshed token both in tkn
 * and as a new token row. OnResume repeats the page choice using the Username application
 * property.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BRIRIBEX.Resources;
using BRIRIBEX;
using System.Linq;
using XamarinForms.SQLite;
using SQLite;
using XamarinForms.SQLite.SQLite;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.FirebasePushNotification;

namespace BRIRIBEX
{
    public partial class App : Application
    {
        /// <summary>
        /// Holds the latest push token from OnTokenRefresh and stays empty until the first refresh
        /// arrives.
        /// </summary>
        public static string tkn = "";
        private readonly SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// The username that decides the start page; the constructor and OnResume share it, so a
        /// resume without a stored Username property reuses the constructor's value.
        /// </summary>
        string Value;
        public App()
        {
            InitializeComponent();
            AppResources.Culture = Plugin.Multilingual.CrossMultilingual.Current.DeviceCultureInfo;
            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();

            // GetTableInfo returns no columns for a table that does not exist, so Any() being
            // false means the table must be created first.
            if (!_sqLiteConnection.GetTableInfo("token_01").Any())
            {
                _sqLiteConnection.CreateTable<token_01>();
            }

            if (_sqLiteConnection.GetTableInfo("login_01").Any())
            {
                var ls = _sqLiteConnection.Table<login_01>().ToList();
                // Value starts as null, and appending null to null gives "". So an empty table
                // (LastOrDefault returns null) or a row with no username both leave Value empty,
                // which leads to the login page.
                Value += ls.LastOrDefault()?.username;
            }
            else
            {
                _sqLiteConnection.CreateTable<login_01>();
                Value = "";
            }

            if (Value == "" || Value == null)
            {
                MainPage = new login2();
            }
            else
            {
                MainPage = new NavigationPage(new view());
            }
        }

        protected override void OnStart()
        {
            CrossFirebasePushNotification.Current.Subscribe("general");
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {
                tkn = p.Token;
                // Each refresh inserts a new row instead of updating an existing one, so the table
                // keeps every token received.
                _sqLiteConnection.Insert(new token_01 { Token = p.Token});

            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                     p.Data.ContainsKey("body");
                }
                catch (Exception)
                {
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                }
                else
                {
                    if (p.Data.ContainsKey("color"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {

                        });
                    }
                    else
                    {
                        if (p.Data.ContainsKey("aps.alert.title"))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {

                            });
                        }
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {

            };
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            if (Application.Current.Properties.ContainsKey("Username"))
            {
                Value = Application.Current.Properties["Username"] as string; ;
            }
            if (Value == "" || Value == null)
            {
                MainPage = new login2();
            }
            else
            {
                MainPage = new NavigationPage(new view());
            }
        }
        public static int ScreenHeight { set; get; }
        public static int ScreenWidth { set; get; }
    }
}
