// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the
// renderer registration attribute, the activity base, ImageRenderer and the host call that makes
// the registered renderer for an element. Handlers go through Xamarin.Forms' own Registrar.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

        /// <summary>
        /// The device as Xamarin.Forms sees it: its main thread is the calling thread. What nothing here
        /// asks of the device (timers, animation, sizes, web, storage) is not on the stand-in.
        /// </summary>
        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

            public OSAppTheme RequestedTheme => throw new NotSupportedException();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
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
        public ElementChangedEventArgs(TElement oldElement) => OldElement = oldElement;

        public TElement OldElement { get; }
    }

    /// <summary>Shows an Image: its one child is the native image view.</summary>
    public class ImageRenderer : global::Android.Views.ViewGroup, IRegisterable
    {
        Image element;

        internal void SetElement(Image element)
        {
            var old = this.element;
            this.element = element;
            if (old == null) AddView(new ImageView());
            OnElementChanged(new ElementChangedEventArgs<Image>(old));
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
