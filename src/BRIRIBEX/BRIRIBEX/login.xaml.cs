/*
 * Handles a login page. The button handler upper-cases the entered username and runs Check, which
 * reads stored token_01 rows through a SQLite connection obtained in the constructor. When at
 * least one row exists, Check sends the username and password as query parameters in a GET
 * request. An OK status leads to Post, which form-posts the username with the last stored token,
 * and then the username is saved in application properties. Any other status shows an
 * incorrect-credentials alert, and an empty table shows a notification instead.
 */
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinForms.SQLite;
using XamarinForms.SQLite.SQLite;


namespace BRIRIBEX
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class login : ContentPage
    {
        readonly SQLite.SQLiteConnection _sqLiteConnection;
        /// <summary>
        /// Set by loginButton_Clicked before Check runs and read again by Post, so both depend on
        /// that order.
        /// </summary>
        string username = "";

        string Token = "";

        public login()
        {
             
            InitializeComponent();

            _sqLiteConnection = DependencyService.Get<ISQLite>().GetConnection();
          
        }

        

        void loginButton_Clicked(object sender, EventArgs e)
        {
            // Null text becomes an empty string so ToUpper never sees null; for example "abc"
            // becomes "ABC".
            username = (EntryUsername.Text ?? "").ToUpper();
            Check();
            

        }
        private async void Check()
        {
            try
            {
                // The whole table is loaded, and an empty list means no token has been stored yet.
                var tkn = _sqLiteConnection.Table<token_01>().ToList();
                if (tkn.Any())
                {
                    string pwds = EntryPassword.Text;


                    var client = new HttpClient();
                    // Each value is escaped, so characters such as & or spaces in the password
                    // keep the query string intact.
                    var uri = new Uri(string.Format("https://sos-service.example/SOS/i/new.php?userid=" + Uri.EscapeDataString(username) + "&pwd=" + Uri.EscapeDataString(pwds ?? "")));
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Host", "sos-service.example");
                    client.DefaultRequestHeaders.Add("Connection", "keep-alive");
                    client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                    client.DefaultRequestHeaders.Add("Accept-Language", "en-US,en;q=0.5");
                    client.DefaultRequestHeaders.Add("Upgrade-Insecure-Requests", "1");
                    client.DefaultRequestHeaders.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");

                    var response = await client.GetAsync(uri);

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // LastOrDefault takes the final row of the list, which is non-null here
                        // because Any returned true.
                        await Post(tkn.LastOrDefault().Token);
                        // This runs only after Post completes, so if Post throws, control goes to
                        // the catch and the username is not stored.
                        Application.Current.Properties["Username"] = username;

                        return;
                    }

                    await DisplayAlert("Alert", "Username or Password is Incorrect", "Okay", "Cancel");


                }
                else
                {
                    await DisplayAlert("Notification", "No token is generated please try again !!!", "OK");

                }

            }

            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        public async Task Post(string t)
        {
            Token = t;
            var httpContent = new FormUrlEncodedContent(new[]
                {
                  new KeyValuePair<string, string>("userid", username),
                  new KeyValuePair<string, string>("token", Token)
         });

            var client = new HttpClient()
            {
                BaseAddress = new Uri("https://sos-service.example")
            };

            await client.PostAsync("/SOS/i/device.php", httpContent);

        }


        void Notification()
        {
           

        }
        
    }
}
