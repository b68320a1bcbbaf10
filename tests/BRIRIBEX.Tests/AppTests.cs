/*
 * Drives the app end to end through the Phone stub: each test starts a phone on a fresh storage
 * folder, types and taps, then checks the shown page or alert, the screen text, the SQLite tables
 * in Documents/MySQLiteDB.db3 and the server log named by SOS_LOG. Starting a second phone on the
 * same storage acts as a restart that finds the earlier login and token. Offline points
 * HttpClient's default proxy at a closed port so the app's requests fail. Application.Current,
 * MainActivity.status and that proxy are static state shared by all tests, which is why the
 * assembly turns off parallel test runs.
 */
using System.Net;
using System.Net.Sockets;
using Android.App;
using BRIRIBEX;
using BRIRIBEX.Droid;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using SQLite;
using Xamarin.Forms;
using Xunit;
using XamarinForms.SQLite;
using Application = Xamarin.Forms.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty folder; phones
    /// started within one test share it.
    /// </summary>
    string storage = Directory.CreateTempSubdirectory("phone").FullName;

    /// <summary>
    /// Passing token false leaves out IssueToken, which the sign-in test without a Firebase token
    /// needs.
    /// </summary>
    Phone Start(bool token = true)
    {
        var phone = new Phone(storage);
        phone.Start();
        if (token)
            phone.IssueToken();
        return phone;
    }

    /// <summary>
    /// Fills both entries by their names and taps Sign In; the resulting page or alert is left for
    /// the caller to check.
    /// </summary>
    Phone SignIn(string user, string password = "secret", bool token = true)
    {
        var phone = Start(token);
        phone.Type("EntryUsername", user);
        phone.Type("EntryPassword", password);
        phone.Tap("Sign In");
        return phone;
    }

    /// <summary>
    /// A new connection is opened on each read, so the asserts see whatever the app has written by
    /// then.
    /// </summary>
    SQLiteConnection Database => new SQLiteConnection(Path.Combine(storage, "Documents", "MySQLiteDB.db3"));
    List<string> Logins => Database.Table<login_01>().Select(l => l.username).ToList();
    List<string> Tokens => Database.Table<token_01>().Select(t => t.Token).ToList();
    /// <summary>
    /// Single throws unless exactly one token row is stored.
    /// </summary>
    string Token => Tokens.Single();
    /// <summary>
    /// Read anew on each use, so it holds every request logged so far, including those of earlier
    /// tests; Contains checks only prove that a line exists.
    /// </summary>
    static string ServerLog => File.ReadAllText(Environment.GetEnvironmentVariable("SOS_LOG"));

    /// <summary>
    /// The listener takes a free loopback port and is stopped at once, so the proxy address refuses
    /// connections while action runs; the finally block restores the previous proxy even if action
    /// throws.
    /// </summary>
    static void Offline(Action action)
    {
        var proxy = HttpClient.DefaultProxy;
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var address = "http://" + closed.LocalEndpoint;
        closed.Stop();
        HttpClient.DefaultProxy = new WebProxy(address);
        try
        {
            action();
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
        }
    }

    [Fact]
    public void FirstStartShowsLogin2WithLocalizedTextsAndCreatesTables()
    {
        var phone = Start();
        // On a first start with nothing stored, the main page must be login2.
        Assert.IsType<login2>(Application.Current.MainPage);
        var screen = phone.Screen();
        foreach (var text in new[] { "entry EntryUsername (Identifier)", "entry EntryPassword (Password)", "button: Sign In", "label: Info", "label: Unique Identifier", "label: Password" })
            Assert.Contains(text, screen);
        // GetTableInfo gives no columns for a table that does not exist, so Any tells whether the
        // app created both tables.
        Assert.True(Database.GetTableInfo("login_01").Any() && Database.GetTableInfo("token_01").Any());
    }

    [Fact]
    public void StartWithStoredLoginShowsViewAndIssuesNoNewToken()
    {
        SignIn("ALICE");
        // This second start runs on the storage the signed-in phone left behind, and Start still
        // calls IssueToken, yet no new token may be reported or stored.
        var phone = Start();
        Assert.IsType<view>(Assert.IsType<NavigationPage>(Application.Current.MainPage).CurrentPage);
        Assert.DoesNotContain("firebase token issued", phone.Screen());
        Assert.Single(Database.Table<token_01>().ToList());
    }

    [Fact]
    public void FirstStartStoresTheIssuedToken()
    {
        var phone = Start();
        Assert.Contains("firebase token issued: " + Token, phone.Screen());
    }

    [Fact]
    public void SignInRegistersTheTokenAndShowsView()
    {
        // The offline attempt must leave login2 shown; the online sign-in that follows on the same
        // storage then has to succeed.
        Offline(() => SignIn("ALICE"));
        Assert.IsType<login2>(Application.Current.ShownPage);
        var phone = SignIn("ALICE");
        Assert.IsType<view>(phone.Shown);
        Assert.Equal(new[] { "ALICE" }, Logins);
        // The server logs the method, the URI, the form body and then the status, so the POST body
        // appears just before the arrow.
        Assert.Contains($"check.php userid=ALICE&pwd=secret -> 200", ServerLog);
        Assert.Contains($"device.php userid=ALICE&token={Token}&version=Android -> 200", ServerLog);
    }

    [Fact]
    public void SignInWithWrongPasswordShowsAlert()
    {
        var phone = SignIn("alice", "wrong");
        Assert.Equal("Username or Password is Incorrect", Application.Current.Alert.Message);
        // The user id typed as alice reaches the server upper-cased, and the two spaces before the
        // arrow come from the empty body of a GET.
        Assert.Contains("GET https://sos-alerts.example/SOS/i/new.php?userid=ALICE&pwd=wrong  -> 401", ServerLog);
        // Tapping the alert's accept text closes it and leaves the login page shown.
        phone.Tap("Okay");
        Assert.Null(Application.Current.Alert);
        Assert.IsType<login2>(phone.Shown);
        Assert.Empty(Logins);
    }

    [Fact]
    public void SignInWithoutTokenShowsAlert()
    {
        var phone = SignIn("ALICE", token: false);
        Assert.Equal("No token is generated please try again !!!", Application.Current.Alert.Message);
        Assert.IsType<login2>(phone.Shown);
    }

    [Fact]
    public void ViewShowsTheUsersPicture()
    {
        var phone = SignIn("ALICE");
        Assert.Equal("ALICE", phone.Shown.Title);
        Assert.Equal("http://media-host.example/users/ALICE/01.jpg", phone.Views().OfType<Image>().Single().Source.ToString());
        phone.Pause();
        // Resuming while offline must swap the user's picture for the default one.
        Offline(phone.Resume);
        Assert.Equal("http://media-host.example/SOS/users/default.jpg", phone.Views().OfType<Image>().Single().Source.ToString());
    }

    [Fact]
    public void ViewShowsDefaultPictureForUserWithoutOne()
    {
        var phone = SignIn("BOB");
        Assert.Equal("http://media-host.example/SOS/users/default.jpg", phone.Views().OfType<Image>().Single().Source.ToString());
    }

    [Fact]
    public void LogoutYesDeletesTheLastTokenAndShowsLogin2()
    {
        Start();
        // Removing firebase-token between starts sets up a second issued token, and logout is
        // expected to send the last one stored.
        File.Delete(Path.Combine(storage, "firebase-token"));
        var phone = SignIn("ALICE");
        phone.Tap("Logout");
        var alert = Application.Current.Alert;
        Assert.Equal(("Logout", "Are you sure you want to Logout?", "Yes", "No"), (alert.Title, alert.Message, alert.Accept, alert.Cancel));
        phone.Tap("Yes");
        Assert.IsType<login2>(phone.Shown);
        Assert.Empty(Logins);
        Assert.Contains($"deletetoken.php userid=ALICE&token={Tokens.Last()} -> 200", ServerLog);
    }

    [Fact]
    public void LogoutNoStaysOnViewAndOfflineYesKeepsTheLogin()
    {
        var phone = SignIn("ALICE");
        phone.Tap("Logout");
        phone.Tap("No");
        Assert.IsType<view>(phone.Shown);
        Assert.Equal(new[] { "ALICE" }, Logins);
        phone.Tap("Logout");
        // Offline, Yes still returns to login2, but the assertion below requires the stored login
        // to survive.
        Offline(() => phone.Tap("Yes"));
        Assert.IsType<login2>(phone.Shown);
        Assert.Equal(new[] { "ALICE" }, Logins);
    }

    [Fact]
    public void ResumeShowsViewAfterSignInAndLogin2AfterLogout()
    {
        var phone = SignIn("ALICE");
        phone.Pause();
        // MainActivity.status is static, so it can be read directly after each lifecycle step.
        Assert.Equal("background", MainActivity.status);
        phone.Resume();
        Assert.Equal("foreground", MainActivity.status);
        Assert.IsType<view>(phone.Shown);
        phone.Tap("Logout");
        phone.Tap("Yes");
        // After logout, a pause and resume must bring back login2 rather than view.
        phone.Pause();
        phone.Resume();
        Assert.IsType<login2>(phone.Shown);
    }

    [Fact]
    public void PushShowsNotificationWithPictureAndOpensMainActivity()
    {
        var phone = Start();
        var url = "http://media-host.example/users/ALICE/01.jpg";
        // The app reads the keys title, text and img_url from the push data.
        phone.Push(new Dictionary<string, object> { ["title"] = "Door", ["text"] = "Ring", ["img_url"] = url });
        var notification = phone.Notifications.Single();
        var picture = Assert.IsType<Notification.BigPictureStyle>(notification.Styled).Picture;
        Assert.Equal(("Door", "Ring"), (notification.Title, notification.Text));
        // HOME is set to the storage folder, so the stub's sdcard lies inside it; the picture
        // lands at storage/sdcard/Receiving/media/image/01.jpg, keeping the file name from the
        // URL.
        Assert.Equal(Path.Combine(storage, "sdcard/Receiving/media/image/01.jpg"), picture.Path);
        // The saved bytes must equal a fresh download of the same URL.
        Assert.Equal(new HttpClient().GetByteArrayAsync(url).Result, File.ReadAllBytes(picture.Path));
        phone.Open();
        Assert.Contains("intent delivered to BRIRIBEX.Droid.MainActivity", phone.Screen());
        phone.Push(new Dictionary<string, object> { ["title"] = "Door", ["text"] = "Again", ["img_url"] = "http://media-host.example/users/BOB/01.jpg" });
        // The stub's NotificationManager replaces a notification that has the same id, so two
        // entries here show that the app gave the second push a new id.
        Assert.Equal(new[] { "Ring", "Again" }, phone.Notifications.Select(n => n.Text));
    }

    [Fact]
    public void PushWithoutKeysShowsReceivingApp()
    {
        var phone = Start();
        // With none of the keys present, the app must fall back to "Receiving app" for both title
        // and text, with big text style.
        phone.Push(new Dictionary<string, object>());
        var notification = phone.Notifications.Single();
        Assert.Equal(("Receiving app", "Receiving app"), (notification.Title, notification.Text));
        Assert.IsType<Notification.BigTextStyle>(notification.Styled);
    }

    [Fact]
    public void AndroidStartSetsUpFirebaseScreenAndPermissions()
    {
        var phone = Start();
        Assert.Equal("DefaultChannel", FirebasePushNotificationManager.DefaultNotificationChannelId);
        Assert.Contains("general", ((FirebasePushNotificationManager)CrossFirebasePushNotification.Current).Topics);
        Assert.Equal("foreground", MainActivity.status);
        Assert.IsType<MainActivity>(CrossCurrentActivity.Current.Activity);
        // The stub reports 2160 by 1080 pixels at density 3, and the app is expected to divide by
        // the density, giving 720 by 360.
        Assert.Equal((720, 360), (App.ScreenHeight, App.ScreenWidth));
        Assert.IsType<App>(Application.Current);
        var screen = phone.Screen();
        Assert.Contains("permission granted: android.permission.READ_EXTERNAL_STORAGE", screen);
        Assert.Contains("permission granted: android.permission.WRITE_EXTERNAL_STORAGE", screen);
    }

    [Fact]
    public void LoginPageSignsInAgainstSosService()
    {
        Start();
        // Deleting firebase-token again leads to a fresh token for the second start, and
        // device.php is expected to receive the last one.
        File.Delete(Path.Combine(storage, "firebase-token"));
        var phone = Start();
        // Swaps in the login page, which signs in against sos-service.example through its Login
        // button.
        Application.Current.MainPage = new login();
        // Every image on login must be a stream source whose stream opens to something other than
        // null.
        Assert.All(phone.Views().OfType<Image>(), image => Assert.NotNull(((StreamImageSource)image.Source).Stream()));
        phone.Type("EntryUsername", "alice");
        phone.Type("EntryPassword", "secret");
        phone.Tap("Login");
        Assert.Contains("GET https://sos-service.example/SOS/i/new.php?userid=ALICE&pwd=secret  -> 200", ServerLog);
        Assert.Contains($"https://sos-service.example/SOS/i/device.php userid=ALICE&token={Tokens.Last()} -> 200", ServerLog);
        // The app keeps the upper-cased user id in Application.Properties under Username.
        Assert.Equal("ALICE", Application.Current.Properties["Username"]);
    }
}
