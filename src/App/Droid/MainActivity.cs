/*
 * Hosts the Xamarin.Forms app as the Android launcher activity. OnCreate hooks global exception
 * handlers, sets the tab and toolbar layouts, initializes Forms, maps, image, carousel and
 * Firebase, loads the shared App, tints the status bar, and may register for GCM push. The
 * activity also serves image picking: a caller stores a TaskCompletionSource in
 * PickImageTaskCompletionSource and starts an activity with request code PickImageId.
 * OnActivityResult then completes that source with the picked stream or null.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Forms.Platform;
using Velrivel.AppLogic.Base;
using Velrivel.Views.Helper;
using GCMSharp.Client;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Util;
 
namespace Velrivel.App.Droid
{
    [Activity(Icon = "@drawable/icon", Theme = "@style/CustomTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private const String TAG = "CMSApp-GCM";

        protected override void OnCreate(Bundle bundle)
        {
            // Writes any managed exception that reaches the AppDomain to the console; the `as`
            // cast gives null if the thrown object is not an Exception.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                var exc = e.ExceptionObject as Exception;
                System.Console.WriteLine("UNHANDLED EXCEPTION " + exc);
            };

            // Setting Handled to true marks each unhandled throwable raised through the Android
            // environment as handled.
            AndroidEnvironment.UnhandledExceptionRaiser += delegate (object sender, RaiseThrowableEventArgs e)
            {
                e.Handled = true;
            };

			// These layouts are assigned before base.OnCreate so the base activity uses them for
			// its tab bar and toolbar.
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);

            // Stores this activity in a static field on MediaPickerActivity.
            Velrivel.Droid.Implementations.CustomActivities.MediaPickerActivity.Instance = this;

            Xamarin.Forms.Forms.Init(this, bundle);
			Xamarin.FormsMaps.Init(this, bundle);
            CachedImageRenderer.Init(true);
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
			Firebase.FirebaseApp.InitializeApp(this);

			LoadApplication(new App());

            // SetStatusBarColor is only available from API level 21, hence the SDK check.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Xamarin.Forms.Color navigationBarColor = Velrivel.AppLogic.Base.App.Settings.NavigationBarColor;

                // The status bar gets the configured navigation bar colour passed through
                // ColorHelper.DarkenColor with amount 30.
                navigationBarColor = ColorHelper.DarkenColor(navigationBarColor, 30);

                this.Window.SetStatusBarColor(navigationBarColor.ToAndroid());
            }
            

            InitAppUI();

            // Register For Push Notifications
            RegisterForPush();
        }
			
		void RegisterForPush()
		{
            // Check to ensure our device can receive push messages
            GCMRegistrar.CheckDevice(this);
            GCMRegistrar.CheckManifest(this);

            // Registration runs only when AppIsInApp returns false.
            if (!Velrivel.AppLogic.Base.App.Logic.AppIsInApp())
            {


                try
                {
                    var regID = Velrivel.AppLogic.Base.App.LocalData.GetString("RegId");
                    Log.Info(TAG, "Registering...");

                    GCMRegistrar.Register(this, new string[] { "YOUR_GCM_SENDER_ID" });
                    Log.Info(TAG, "Registering done");


                }
                catch (Exception e)
                {
                    // Any exception from the checks inside this try or from Register is shown as a
                    // short toast instead of propagating.
                    Toast.MakeText(this, "An error occurred when registering for push. Error message '" + e.Message + "'", ToastLength.Short).Show();
                }
            }
		}

		void InitAppUI()
		{
		    var toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
		}

        /// <summary>
        /// Must be set before a pick starts, and it needs a fresh instance each time, because
        /// SetResult throws on an already completed task.
        /// </summary>
        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { set; get; }

        public readonly static int PickImageId = 1000;

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            if (requestCode == PickImageId)
            {
                // A cancelled pick or a missing intent completes the task with null, so awaiting
                // code has to handle a null stream.
                if ((resultCode == Result.Ok) && (intent != null))
                {
                    Android.Net.Uri uri = intent.Data;
                    Stream stream = ContentResolver.OpenInputStream(uri);

                    // Set the stream as the completion of the Task
                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }


    }
}
