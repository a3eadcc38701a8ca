// Stand-in for Android (Mono.Android, support library): installs and launches one app; Log, Toast and notifications print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Uri = Android.Net.Uri;

namespace Android.App
{
    public class Application : Context
    {
        internal static ApplicationInfo Info;
        internal static Type[] Components;

        public static Context Context { get; private set; }

        // A new install of the manifest's app, with the given components and a fresh data folder.
        public static void Install(params Type[] components)
        {
            var manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
            var label = manifest.Element("application").Attribute(XName.Get("label", "http://schemas.android.com/apk/res/android"));
            Info = new ApplicationInfo { PackageName = (string)manifest.Attribute("package"), Label = (string)label };
            (Components, Context) = (components, new Application());
            Toast.Shown.Clear();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        public static Activity Launch()
        {
            var activity = (Activity)Activator.CreateInstance(Context.PackageManager.GetLaunchIntentForPackage(Info.PackageName).Component);
            activity.PerformCreate(null);
            return activity;
        }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new();
        public int RequestCode { get; private set; }

        // The host plays the activity asked for.
        public void StartActivityForResult(Intent intent, int requestCode) => RequestCode = requestCode;

        // No renderers here draw views.
        public T FindViewById<T>(int id) where T : View => null;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Service : Context { }

    public enum Result { Canceled = 0, Ok = -1 }

    public class ActivityAttribute : Attribute
    {
        public string Icon, Theme;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
    }

    public class ServiceAttribute : Attribute { }

    public enum PendingIntentFlags { UpdateCurrent }

    public record PendingIntent(Intent Intent)
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent);
    }

    public enum NotificationDefaults { Vibrate }

    public class Notification
    {
        public string Title, Text;
        public int SmallIcon;
        public Bitmap LargeIcon;
        public Type Opens;
        public override string ToString() => $"{Title}: {Text} (small icon {SmallIcon}, large icon {LargeIcon?.Source ?? "none"}) opens {Opens.Name}";

        public class Builder
        {
            readonly Notification n = new();

            public Builder(Context context) { }

            public Builder SetContentIntent(PendingIntent intent) { n.Opens = intent.Intent.Component; return this; }
            /// <summary>
            /// Auto-cancel, sound and defaults are accepted and dropped.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetSound(Uri sound) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetLargeIcon(Bitmap icon) { n.LargeIcon = icon; return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Notification Build() => n;
        }
    }

    public class NotificationManager
    {
        public void Notify(int id, Notification notification) => Console.WriteLine("Notification: " + notification);
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public ApplicationInfo ApplicationInfo => Application.Info;
        public string PackageName => Application.Info.PackageName;
        public PackageManager PackageManager => new();
        public Resources Resources => new();
        public ContentResolver ContentResolver => new();

        /// <summary>
        /// Any name but the notification service gives null here, while Android also returns the
        /// other system services.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;
    }

    public enum ActivityFlags { ClearTask, NewTask }

    public class Intent
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";

        public Intent() { }
        public Intent(Context packageContext, Type type) => Component = type;
        public Type Component { get; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Bundle Extras { get; set; }

        public Intent SetFlags(ActivityFlags flags) => this;
        /// <summary>
        /// The MIME type is dropped, unlike Android's Intent.SetType, which stores it.
        /// </summary>
        public Intent SetType(string type) => this;
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent PutExtra(string name, bool value) { (Extras ??= new())[name] = value; return this; }

        // The phone has one gallery, which the chooser picks.
        public static Intent CreateChooser(Intent target, string title) => target;
    }

    public class ContentResolver
    {
        /// <summary>
        /// Resolves only file URIs through their local path; Android also opens content URIs
        /// through the providing app.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(new System.Uri(uri.ToString()).LocalPath);
    }
}

namespace Android.Content.PM
{
    public enum ApplicationInfoFlags { Debuggable = 2 }

    public enum ConfigChanges { Orientation, ScreenSize }

    public class ApplicationInfo
    {
        public string PackageName, Label;
        public ApplicationInfoFlags Flags;
    }

    public class PackageManager
    {
        public ApplicationInfo GetApplicationInfo(string packageName, int flags) => Application.Info;
        /// <summary>
        /// Ignores packageName and takes the first installed component marked MainLauncher,
        /// throwing when there is none; Android returns null then.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => new(Application.Context, Application.Components.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        public string GetApplicationLabel(ApplicationInfo info) => info.Label;
    }
}

namespace Android.Content.Res
{
    public class Resources { }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, object>
    {
        public ICollection<string> KeySet() => Keys;
        /// <summary>
        /// A missing key throws KeyNotFoundException here, while Android's Bundle.Get returns null.
        /// </summary>
        public object Get(string key) => this[key];
    }

    public static class Build
    {
        public static class VERSION
        {
            public static int SdkInt { get; set; }
        }
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Verbose(string tag, string msg) => Console.WriteLine($"V/{tag}: {msg}");
        public static void Info(string tag, string msg) => Console.WriteLine($"I/{tag}: {msg}");
        public static void Warn(string tag, string msg) => Console.WriteLine($"W/{tag}: {msg}");
        public static void Error(string tag, string msg) => Console.WriteLine($"E/{tag}: {msg}");
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public record Toast(string Text)
    {
        public static readonly List<string> Shown = new();

        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);

        public void Show()
        {
            lock (Shown) Shown.Add(Text);
            Console.WriteLine("Toast: " + Text);
        }
    }

    public class Toolbar : Views.View { }
}

namespace Android.Views
{
    public class View { }

    public class Window
    {
        public Color? StatusBarColor { get; private set; }
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }
}

namespace Android.Net
{
    public record Uri(string Text)
    {
        public static Uri Parse(string uriString) => new(uriString);
        public override string ToString() => Text;
    }
}

namespace Android.Graphics
{
    public record struct Color(byte R, byte G, byte B, byte A);

    public record Bitmap(string Source)
    {
        public class Config
        {
            public static readonly Config Argb8888 = new();
        }
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public Bitmap.Config InPreferredConfig;
        }

        public static Bitmap DecodeResource(Resources res, int id) => new("resource " + id);

        // Null for a missing file or one that is not a PNG or JPEG image.
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            var head = File.Exists(pathName) ? File.ReadAllBytes(pathName) : null;
            return head is [0x89, (byte)'P', (byte)'N', (byte)'G', ..] or [0xFF, 0xD8, 0xFF, ..] ? new Bitmap(pathName) : null;
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
