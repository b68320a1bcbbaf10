using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using BRIRIBEX.Helpers;
using Plugin.DeviceInfo;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;

namespace BRIRIBEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class login2 : ContentPage
    {
        /// <summary>
        /// Login page that App shows when no username is stored.
        /// </summary>
        private readonly SQLiteConnection _sqLiteConnection;
        private string username = "";
        private string Token = "";
        private string version="";


        public login2()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();

        }
        private async void loginButton_Clicked(object sender, System.EventArgs e)
        {
            // Usernames are sent upper-cased. An empty entry gives an empty string.
            username = (EntryUsername.Text ?? "").ToUpper();
            // Check is not awaited, so the check.php post below runs alongside the login request.
            Check();

            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("userid", username),
                new KeyValuePair<string, string>("pwd", EntryPassword.Text),

            });

            HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://sos-alerts.example");
            try
            {
                // Failures of this post are ignored, and its response has no effect on the login.
                await httpClient.PostAsync("/SOS/i/check.php", content);
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// On status 200 it registers the token, stores a login row and switches to the image page.
        /// Any other status shows an error.
        /// </summary>
        private async void Check()
        {
            try
            {
                var tkn = _sqLiteConnection.Table<XamarinForms.SQLite.token_01>().ToList();

                if (tkn.Any())
                {
                    var pwd = EntryPassword.Text;
                    HttpClient cli = new HttpClient();
                    // Both values are escaped so characters such as & or spaces keep their place
                    // in the query.
                    Uri uri = new Uri(string.Format("https://sos-alerts.example/SOS/i/new.php?userid="+Uri.EscapeDataString(username ?? "")+"&pwd="+Uri.EscapeDataString(pwd ?? "")));
                    cli.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    cli.DefaultRequestHeaders.Add("Host", "sos-alerts.example");
                    cli.DefaultRequestHeaders.Add("Connection", "keep-alive");
                    cli.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                    cli.DefaultRequestHeaders.Add("Accept-Language", "en-US,en;q=0.5");
                    cli.DefaultRequestHeaders.Add("Upgrade-Insecure-Requests", "1");
                    cli.DefaultRequestHeaders.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                    HttpResponseMessage response = await cli.GetAsync(uri);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The token is posted before the login row is written. A network failure
                        // throws into the catch, no login is stored, and the next start shows
                        // login2 again.
                        await Post(tkn.LastOrDefault().Token.ToString());
                        _sqLiteConnection.Insert(new XamarinForms.SQLite.login_01
                        {
                            username = EntryUsername.Text,

                        });
                        // App.OnResume reads this key to choose the start page.
                        Application.Current.Properties["Username"] = username;
                        Application.Current.MainPage = new NavigationPage(new view());

                    }
                    else
                    {
                        await DisplayAlert("Alert", "Username or Password is Incorrect", "Okay", "Cancel");
                    }
                  }
                else
                    await DisplayAlert("Notification", "No token is generated please try again !!!", "OK");
            }
            catch (Exception e)

            {
                e.ToString();
            }

        }

        public async Task Post(string t)
        {
            Token = t;
            // The platform name, for example Android, is sent as version.
            version = CrossDeviceInfo.Current.Platform.ToString();
            var content = new FormUrlEncodedContent(new[]
            {

                new KeyValuePair<string, string>("userid", username),
                new KeyValuePair<string, string>("token", Token),
                new KeyValuePair<string, string>("version", version),

            });

            HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://sos-alerts.example");
            await httpClient.PostAsync("/SOS/i/device.php", content);
        }

        void Notification()
        {
        }
    }
}
