// Stand-ins for Xamarin.Forms.Maps, FFImageLoading, CarouselView and Firebase: nothing to draw or report here.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// Empty here; Xamarin.Forms.Maps sets up map rendering during Init.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        public static void Init() { }
    }
}

namespace Firebase
{
    public static class FirebaseApp
    {
        public static void InitializeApp(Context context) { }
    }
}
