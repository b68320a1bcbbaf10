// Stands in for the phone: Android starting MainApplication and MainActivity, the user typing and tapping,
// Firebase issuing the token and delivering messages, and the screen.
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using BRIRIBEX.Droid;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

public class Phone
{
    readonly List<string> events = new List<string>();
    readonly HashSet<Notification> notificationsShown = new HashSet<Notification>();
    int permissionsShown;
    MainApplication application;
    MainActivity activity;

    public Phone(string storage)
    {
        Directory.CreateDirectory(Path.Combine(storage, "Documents"));
        Environment.SetEnvironmentVariable("HOME", storage);
    }

    public Page Shown => Application.Current.ShownPage;
    public IList<Notification> Notifications => application.Notifications.Posted;

    public void Start()
    {
        application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        activity = new MainActivity { Intent = new Intent(application, typeof(MainActivity)) };
        activity.Create(null);
        activity.Start();
        activity.Resume();
        Idle();
    }

    public void IssueToken() => Run(() =>
    {
        if (FirebasePushNotificationManager.IssueToken() is string token)
            events.Add("firebase token issued: " + token);
    });

    public void Type(string name, string text) => Shown.FindByName<Entry>(name).Text = text;

    public void Tap(string text) => Run(() =>
    {
        var alert = Application.Current.Alert;
        if (alert != null && (text == alert.Accept || text == alert.Cancel))
            alert.Tap(text);
        else if (Shown.ToolbarItems.FirstOrDefault(i => i.Text == text) is ToolbarItem item)
            item.SendClicked();
        else
            Views().OfType<Button>().First(b => b.Text == text).SendClicked();
    });

    public void Push(IDictionary<string, object> data) => Run(() => FirebasePushNotificationManager.Receive(data));

    public void Open() => Run(() =>
    {
        var intent = Notifications.Last().ContentIntent.Intent;
        if (intent.Component != activity.GetType())
            return;
        activity.NewIntent(intent);
        events.Add("intent delivered to " + activity.LocalClassName);
    });

    public void Pause() => Run(() =>
    {
        activity.Pause();
        activity.Stop();
        events.Add("MainActivity.status: " + MainActivity.status);
    });

    public void Resume() => Run(() =>
    {
        activity.Start();
        activity.Resume();
        events.Add("MainActivity.status: " + MainActivity.status);
    });

    public string Screen()
    {
        var screen = new StringBuilder($"[{Shown.GetType().Name}] {Shown.Title}\n");
        foreach (var item in Shown.ToolbarItems)
            screen.Append($"  toolbar: {item.Text}\n");
        foreach (var view in Views())
        {
            var name = Shown.NameScope.FirstOrDefault(n => n.Value == view).Key;
            if (view is Entry entry)
                screen.Append($"  entry {name} ({entry.Placeholder}): {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\n");
            else if (view is Label label)
                screen.Append($"  label: {label.Text}\n");
            else if (view is Button button)
                screen.Append($"  button: {button.Text}\n");
            else if (view is Image image)
                screen.Append($"  image: {image.Source}\n");
        }
        if (Application.Current.Alert is Alert alert)
            screen.Append($"  alert: {alert.Title} / {alert.Message} [{alert.Accept}] [{alert.Cancel}]\n");
        foreach (var notification in Notifications.Except(notificationsShown))
            screen.Append($"notification {notification.Id}: {notification.Title}: {notification.Text} {((notification.Styled as Notification.BigPictureStyle)?.Picture?.Path)}\n");
        foreach (var permission in application.GrantedPermissions.Skip(permissionsShown))
            screen.Append($"permission granted: {permission}\n");
        foreach (var e in events)
            screen.Append(e + "\n");
        notificationsShown.UnionWith(Notifications);
        permissionsShown = application.GrantedPermissions.Count;
        events.Clear();
        return screen.ToString();
    }

    public IEnumerable<View> Views() => Views((Shown as ContentPage)?.Content);

    static IEnumerable<View> Views(View view) => view == null ? Enumerable.Empty<View>() : new[] { view }.Concat((view as Layout)?.Children.SelectMany(Views) ?? Enumerable.Empty<View>());

    void Run(Action action)
    {
        action();
        Idle();
    }

    void Idle() => MainThread.Context.RunUntilIdle();
}
