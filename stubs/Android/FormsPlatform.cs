// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the
// renderer registration attribute, the activity base, ImageRenderer and the host call that makes
// the registered renderer for an element. Handlers go through Xamarin.Forms' own Registrar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        /// <summary>The device as Xamarin.Forms sees it: its main thread is the calling thread.</summary>
        sealed class PlatformServices : IPlatformServices
        {
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            public Ticker CreateTicker() => new FrameTicker();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            // Text sizes in sp, the Material scale.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                new Dictionary<NamedSize, double> { [NamedSize.Micro] = 10, [NamedSize.Small] = 12, [NamedSize.Medium] = 16,
                    [NamedSize.Large] = 20, [NamedSize.Header] = 96, [NamedSize.Title] = 24, [NamedSize.Caption] = 12 }
                    .TryGetValue(size, out var sp) ? sp : 14;

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await new HttpClient().GetAsync(uri, cancellationToken);
                return await response.Content.ReadAsStreamAsync();
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in.");
            public void OpenUriAction(Uri uri) => throw new NotSupportedException("No browser on the stand-in.");
            public void QuitApplication() => (Context as Activity)?.Finish();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (callback()) return;
                    lock (timers) timers.Remove(timer);
                    timer.Dispose();
                }, null, interval, interval);
                lock (timers) timers.Add(timer);
            }

            sealed class FrameTicker : Ticker
            {
                Timer timer;
                protected override void EnableTimer() => timer = new Timer(_ => SendSignals(16), null, 0, 16);
                protected override void DisableTimer() { timer?.Dispose(); timer = null; }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity { }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Shows an Image: its one child is the native image view.</summary>
    public class ImageRenderer : global::Android.Views.ViewGroup, IRegisterable
    {
        public Image Element { get; private set; }

        internal void SetElement(Image element)
        {
            var old = Element;
            Element = element;
            if (old == null) AddView(new ImageView());
            OnElementChanged(new ElementChangedEventArgs<Image>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Image> e) { }

        sealed class ImageView : global::Android.Views.View
        {
            public override void Draw(global::Android.Graphics.Canvas canvas) => canvas.Record($"image {Width}x{Height}");
        }
    }

    public static class Platform
    {
        /// <summary>What the host does to show an element: makes the renderer registered for it.</summary>
        public static ImageRenderer CreateRenderer(Image element)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<ImageRenderer>(element)
                ?? throw new InvalidOperationException("No renderer registered for " + element.GetType());
            renderer.SetElement(element);
            return renderer;
        }
    }
}
