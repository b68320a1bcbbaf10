/*
 * Code-behind for a page that shows a per-user image and handles logout. Each time the page
 * appears, it reads the newest stored login's username from SQLite and probes that user's image
 * URL. It shows that image on a 200 response and a default image otherwise. Logout asks for
 * confirmation, posts the user id and newest token to a delete-token endpoint, and returns to the
 * login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BRIRIBEX.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRIRIBEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class view: ContentPage
    {
        /// <summary>
        /// Obtained once from the platform's ISQLite implementation and shared by image loading and
        /// logout.
        /// </summary>
        readonly private SQLite.SQLiteConnection _sqLiteConnection;
        public view()
        {
            InitializeComponent();
            _sqLiteConnection = DependencyService.Get<XamarinForms.SQLite.SQLite.ISQLite>().GetConnection();
            
            image.HeightRequest = App.ScreenHeight;
            image.WidthRequest = App.ScreenWidth;
            // The image is reloaded every time the page appears, not only at construction.
            Appearing += View_Appearing;
            Title = "";
        }
        async void View_Appearing(object sender, EventArgs e)
        {
           await LoadImageAsync();
        }

        /// <summary>
        /// name and Token are overwritten from the newest database rows instead of being passed
        /// between methods.
        /// </summary>
        string name = "";
        string value = "";
        string Token = "";
        async Task LoadImageAsync()
        {
            List<XamarinForms.SQLite.login_01> account = _sqLiteConnection.Table<XamarinForms.SQLite.login_01>().ToList<XamarinForms.SQLite.login_01>();
            // If login_01 has no rows, LastOrDefault returns null and this dereference throws.
            name = account.LastOrDefault().username;
            Title = name;
            var client = new HttpClient();
            var uri = new Uri(string.Format("http://media-host.example/users/" + name + "/01.jpg"));
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpResponseMessage response = null;
            // A network exception is swallowed, which leaves response null so that the default
            // image is chosen.
            try
            {
                response = await client.GetAsync(uri);
            }
            catch (Exception)
            {
            }
            
            // Only an exact 200 counts. The probe's body is discarded, and the image is fetched
            // again through its URI with caching off.
            if (response?.StatusCode == System.Net.HttpStatusCode.OK)
            {
                Console.WriteLine("Goooooood");
                image.Source = new UriImageSource
                {

                    Uri = new Uri(string.Format("http://media-host.example/users/" + name + "/01.jpg")),

                    CachingEnabled = false
                };
            } else
            {
                Console.WriteLine("Bad");
                image.Source = new UriImageSource
                {

                    Uri = new Uri(string.Format("http://media-host.example/SOS/users/default.jpg")),

                    CachingEnabled = false
                };
            }
            image.HeightRequest = App.ScreenHeight;
            image.WidthRequest = App.ScreenWidth;
            Console.Out.WriteLine(" <--- after " + name);
        }
        async void Logout_ClickedAsync(object sender, EventArgs e)
        {

            // Nothing happens unless the user confirms.
            Boolean answer = await DisplayAlert(AppResources.logout, AppResources.logout1, AppResources.yes, AppResources.no);
           if (answer == true)
            {
                // The login rows are read before TokenDel, which may delete them, so the username
                // below comes from this earlier snapshot.
                List<XamarinForms.SQLite.login_01> account = _sqLiteConnection.Table<XamarinForms.SQLite.login_01>().ToList<XamarinForms.SQLite.login_01>();
                await TokenDel();
                Application.Current.Properties["Username"] = value;
                value += account.LastOrDefault().username;
                Application.Current.SavePropertiesAsync();
                Application.Current.MainPage = new login2();

            }

        }

        async Task TokenDel()
        {
            List<XamarinForms.SQLite.login_01> account = _sqLiteConnection.Table<XamarinForms.SQLite.login_01>().ToList<XamarinForms.SQLite.login_01>();
            List<XamarinForms.SQLite.token_01> tokens = _sqLiteConnection.Table<XamarinForms.SQLite.token_01>().ToList<XamarinForms.SQLite.token_01>();
            name = account.LastOrDefault().username;
            // If token_01 has no rows, LastOrDefault returns null and this line throws.
            Token = tokens.LastOrDefault().Token;
            var formVariables = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
               {
                    new KeyValuePair<string, string>("userid", name),
                    new KeyValuePair<string, string>("token", Token)
                });

            var httpClient = new HttpClient
            {
                BaseAddress = new Uri("https://media-host.example")
            };
            HttpResponseMessage result = null;
            try
            {
                result = await httpClient.PostAsync("/SOS/i/deletetoken.php", formVariables);
            }
            catch (Exception)
            {
            }

            // Stored logins are cleared only on a success status. A failed or thrown request
            // leaves them in place, and the caller still navigates to the login page.
            if (result?.IsSuccessStatusCode == true)
            {
                _sqLiteConnection.DeleteAll<XamarinForms.SQLite.login_01>();
            }

        }

    }
}
