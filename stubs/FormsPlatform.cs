// Stand-in for Xamarin.Forms' Android platform: Forms.Init readies the Forms core; there are no renderers.
using System;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, PlatformServices>();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Answers what the Forms core calls here.
        class PlatformServices : DispatchProxy
        {
            /// <summary>
            /// Answers only these three members and throws for the rest, which the real Android
            /// platform services implement.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "GetAssemblies" => AppDomain.CurrentDomain.GetAssemblies(),
                "get_RequestedTheme" => OSAppTheme.Unspecified,
                "get_RuntimePlatform" => Device.Android,
                _ => throw new NotSupportedException(method.Name + " is not on this stand-in"),
            };
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Empty here; Xamarin.Forms would render the application's main page.
        /// </summary>
        public void LoadApplication(Application application) { }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => new AColor((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
    }
}
