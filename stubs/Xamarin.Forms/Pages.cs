// Stands in for Xamarin.Forms' pages, views and image sources: what the app's code and XAML use, and what the phone shows and taps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Element
    {
        public IDictionary<string, object> NameScope { get; } = new Dictionary<string, object>();

        public T FindByName<T>(string name) where T : class => NameScope.TryGetValue(name, out var element) ? element as T : null;
    }

    public class VisualElement : Element
    {
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
    }

    public class View : VisualElement { }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public event EventHandler Appearing;

        public void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        /// <summary>
        /// No dialog is shown: the alert is parked in Application.Current.Alert, and the task
        /// completes only when Tap is called on it, true if the tapped text equals the accept text.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            Application.Current.Alert = alert;
            return alert.Answer.Task;
        }
    }

    public class Alert
    {
        public Alert(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        internal TaskCompletionSource<bool> Answer { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Tap(string button)
        {
            Application.Current.Alert = null;
            Answer.SetResult(button == Accept);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class NavigationPage : Page
    {
        /// <summary>
        /// The root stays the current page for good, since this stub has no navigation stack to
        /// push onto.
        /// </summary>
        public NavigationPage(Page root)
        {
            CurrentPage = root;
        }

        public Page CurrentPage { get; }
    }

    [ContentProperty("Children")]
    public class Layout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class StackLayout : Layout { }

    public class Grid : Layout { }

    public class RelativeLayout : Layout { }

    public class Entry : View
    {
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public bool IsPassword { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class BoxView : View { }

    public abstract class ImageSource
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource FromResource(string resource, Assembly sourceAssembly)
        {
            var assembly = sourceAssembly ?? Assembly.GetCallingAssembly();
            return new StreamImageSource { Name = resource, Stream = () => assembly.GetManifestResourceStream(resource) };
        }

        public static implicit operator ImageSource(string source) => new FileImageSource { File = source };
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }

    public class StreamImageSource : ImageSource
    {
        public string Name { get; set; }
        public Func<Stream> Stream { get; set; }

        public override string ToString() => Name;
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; }

        public override string ToString() => Uri.ToString();
    }
}
