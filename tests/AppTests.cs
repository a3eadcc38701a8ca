/*
 * Drives the app with xUnit on the simulated phone and the local CMS listener. The constructor
 * runs before each test, resets ServiceUrl, InApp and AppType, sets API 21, reinstalls
 * MainActivity with GCMIntentService and captures console output, so assertions read that test's
 * log, toast and notification lines. The static cms listener serves every test, and Push registers
 * first so a token is stored, then sends the bundle to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using GCMSharp.Client;
using MobileCMS;
using Velrivel.App.Droid;
using Velrivel.AppLogic.Base;
using Velrivel.Droid.Implementations.CustomActivities;
using Velrivel.PushService;
using Xunit;
using Drawable = Velrivel.PushService.Resource.Drawable;

namespace Tests
{
    public class AppTests
    {
        /// <summary>
        /// Read at type initialization, before any constructor runs, so each test gets ServiceUrl
        /// back even after one points it elsewhere.
        /// </summary>
        static readonly string address = App.I.Config.ServiceUrl;
        static readonly MobileCMSService cms = new(address);
        readonly StringWriter output = new();

        // Each test installs the app anew on an API 21 phone.
        public AppTests()
        {
            (App.I.Config.ServiceUrl, App.I.Config.InApp, App.I.Config.AppType, Build.VERSION.SdkInt) = (address, false, AppType.Gym, 21);
            // Install sets XDG_DATA_HOME to a new temp folder, which .NET on Linux uses for
            // LocalApplicationData, so LocalData starts empty.
            Application.Install(typeof(MainActivity), typeof(GCMIntentService));
            Console.SetOut(output);
        }

        static string Get(string key) => App.LocalData.GetString(key);

        static void Register() => GCMRegistrar.Register(Application.Context, "YOUR_GCM_SENDER_ID");

        /// <summary>
        /// Fails the test unless done turns true within 10 seconds.
        /// </summary>
        static void Until(Func<bool> done) => Assert.True(SpinWait.SpinUntil(done, 10000));

        string Push(Bundle data)
        {
            Register();
            GcmServer.Send(Get("pushtoken"), data);
            return output.ToString();
        }

        [Fact]
        public void StartDarkensStatusBarAndRegistersForPush()
        {
            // #1565C0 is 21, 101, 192; the expected 14, 70, 134 matches each scaled by 0.7 and
            // truncated, with alpha 255 kept.
            Assert.Equal(new Android.Graphics.Color(14, 70, 134, 255), Application.Launch().Window.StatusBarColor);
            // Passes once the service holds, under this device id, the token the app saved as
            // pushtoken.
            Until(() => cms.Registrations.TryGetValue(Get("deviceId"), out var token) && token == Get("pushtoken"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartBelowApi21KeepsStatusBarAndToastsFailedRegistrationOutsideHostApp(bool inApp)
        {
            (Build.VERSION.SdkInt, App.I.Config.InApp) = (19, inApp);
            // Only MainActivity is installed, so no GCM service is there to answer a registration;
            // the toast is expected only when not in-app.
            Application.Install(typeof(MainActivity));
            Assert.Null(Application.Launch().Window.StatusBarColor);
            Assert.Equal(!inApp, Toast.Shown.Any(text => text.StartsWith("An error occurred when registering for push.")));
        }

        [Fact]
        public async Task PickedImageGivesItsStreamAndCancelNull()
        {
            var activity = Application.Launch();
            var picked = MediaPickerActivity.GetImageStreamAsync();
            var file = AppContext.BaseDirectory + "Resources/drawable/icon.png";
            // Sends the result under the request code the activity recorded when the pick started.
            activity.DispatchActivityResult(activity.RequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file://" + file) });
            Assert.Equal(new FileInfo(file).Length, (await picked).Length);

            var cancelled = MediaPickerActivity.GetImageStreamAsync();
            activity.DispatchActivityResult(activity.RequestCode, Result.Canceled, null);
            Assert.Null(await cancelled);
        }

        [Fact]
        public void EmptyTokenSendsNothingAndRefreshedTokenIsSent()
        {
            GcmServer.Report("registration_id", "");
            // Gives an empty token that was sent anyway time to reach the service before the
            // check.
            Thread.Sleep(500);
            var device = Get("deviceId");
            Assert.False(cms.Registrations.ContainsKey(device));
            GcmServer.Report("registration_id", "refreshed");
            Until(() => cms.Registrations.TryGetValue(device, out var token) && token == "refreshed");
        }

        [Fact]
        public void ServiceErrorShowsToastInDebuggableBuild()
        {
            Application.Context.ApplicationInfo.Flags = Android.Content.PM.ApplicationInfoFlags.Debuggable;
            // Points the client away from the listener so the branch registration call fails.
            App.I.Config.ServiceUrl = "http://localhost:1/MobileCMSService.svc";
            Register();
            Until(() => Toast.Shown.Any(text => text.StartsWith("Error when registering for push with branch.")));
        }

        [Fact]
        public void SignOffLeavesUnregisterAtService()
        {
            Register();
            var device = Get("deviceId");
            Until(() => cms.Registrations.ContainsKey(device));
            App.LocalData.SetBool("needUnregister", true);
            Register();
            // Expects the sign-off path to store UNREGISTER as token, ask for a new token and
            // clear the flag.
            Assert.Equal(("UNREGISTER", "True", "False"), (Get("pushtoken"), Get("createnewpushtoken"), Get("needUnregister")));
            Until(() => cms.Registrations[device] == "UNREGISTER");
        }

        [Fact]
        public void MessageIsStoredAndNotified()
        {
            var shown = Push(new Bundle { ["alert"] = "Hi", ["extra"] = "{\"PI\":1}" });
            var stored = new[] { "last_msg", "last_alert", "personal_inbox_push", "show_notification_icon" }.Select(Get);
            // last_msg is expected to hold every bundle entry as a key=value line.
            Assert.Equal(new[] { $"alert=Hi{Environment.NewLine}extra={{\"PI\":1}}{Environment.NewLine}", "Hi", "True", "True" }, stored);
            Assert.Contains($"Notification: Velrivel: Hi (small icon {Drawable.notify_gym}, large icon resource {Drawable.icon_large}) opens MainActivity", shown);
        }

        [Theory]
        [InlineData(AppType.BBC, Drawable.notify_bbc, "\x89PNG", true)]
        [InlineData(AppType.Center, Drawable.notify_center, "text", false)]
        [InlineData(AppType.Student, Drawable.notify_student, "\xFF\xD8\xFF", true)]
        public void IconsFollowAppTypeAndStoredIconPath(AppType type, int smallIcon, string iconFile, bool image)
        {
            var file = Path.GetTempFileName();
            // Latin1 writes each char as one byte, so the first and third values start with the
            // PNG and JPEG signatures DecodeFile checks, and text matches neither.
            File.WriteAllText(file, iconFile, System.Text.Encoding.Latin1);
            App.LocalData.SetString("notificationiconpath", file);
            App.I.Config.AppType = type;
            Assert.Contains($"(small icon {smallIcon}, large icon {(image ? file : "none")})", Push(new Bundle()));
        }

        [Fact]
        public void GcmReportsAreLoggedAndRecoverableErrorRetried()
        {
            GcmServer.Report("unregistered", "old-id");
            GcmServer.Report("error", "ACCOUNT_MISSING");
            // Neither the unregistered report nor a non-recoverable error is expected to store a
            // device id; the retry after SERVICE_NOT_AVAILABLE is.
            Assert.Equal("", Get("deviceId"));
            GcmServer.Report("error", "SERVICE_NOT_AVAILABLE");
            Assert.NotEqual("", Get("deviceId"));
            foreach (var line in new[] { "V/CMSApp-GCM: GCM Unregistered: old-id", "E/CMSApp-GCM: GCM Error: ACCOUNT_MISSING", "W/CMSApp-GCM: Recoverable Error: SERVICE_NOT_AVAILABLE" })
                Assert.Contains(line, output.ToString());
        }
    }
}
