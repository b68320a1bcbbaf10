// Stands in for Xamarin.Forms' Application, Device and DependencyService, and for the phone's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application
    {
        Page mainPage;
        bool running;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public Alert Alert { get; internal set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage = value;
                if (running)
                    ShownPage.SendAppearing();
            }
        }

        public Page ShownPage => (mainPage as NavigationPage)?.CurrentPage ?? mainPage;

        /// <summary>
        /// Returns a finished task without writing Properties anywhere, so nothing outlives the
        /// process, unlike Xamarin.Forms.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        protected virtual void OnStart() { }

        protected virtual void OnSleep() { }

        protected virtual void OnResume() { }

        public void SendStart()
        {
            OnStart();
            running = true;
            ShownPage?.SendAppearing();
        }

        public void SendSleep() => OnSleep();

        public void SendResume() => OnResume();
    }

    public static class Device
    {
        /// <summary>
        /// The action is only queued; it runs when something calls RunUntilIdle on
        /// MainThread.Context.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => MainThread.Context.Post(_ => action(), null);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        /// <summary>
        /// A new instance is created on every call, whereas Xamarin.Forms by default hands back one
        /// shared instance per implementation.
        /// </summary>
        public static T Get<T>() where T : class
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor)
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            return type == null ? null : (T)Activator.CreateInstance(type);
        }
    }

    public class MainThread : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        int operations;

        public static MainThread Context { get; private set; }

        public static void Install()
        {
            Context = new MainThread();
            SetSynchronizationContext(Context);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void OperationStarted()
        {
            lock (queue)
                operations++;
        }

        public override void OperationCompleted()
        {
            lock (queue)
            {
                operations--;
                Monitor.PulseAll(queue);
            }
        }

        public void RunUntilIdle()
        {
            while (true)
            {
                (SendOrPostCallback callback, object state) item;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (operations <= (Application.Current?.Alert == null ? 0 : 1))
                            return;
                        Monitor.Wait(queue);
                    }
                    item = queue.Dequeue();
                }
                item.callback(item.state);
            }
        }
    }
}
