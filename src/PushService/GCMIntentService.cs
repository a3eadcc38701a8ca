/*
 * Handles Google Cloud Messaging callbacks for the app and shows incoming pushes as system
 * notifications. When the service registers, OnRegistered stores the token and a device id in
 * App.LocalData and sends them with the selected branch to the CMS web service. If the
 * "needUnregister" flag is set, it also sends a separate "UNREGISTER" request. OnMessage collects
 * the intent extras, records the last message and alert, and sets flags for one particular extra
 * payload. It then calls CreateNotification, which builds the notification with a launch intent,
 * large and small icons, sound and vibration. Errors and unregistration are only logged.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Widget;
using Velrivel.AppLogic.Base;
using Velrivel.Core.PCL;
using GCMSharp.Client;
using MobileCMSServiceReference;
using MobileCMS_DTO.Objects;
using System;
using System.Text;

namespace Velrivel.PushService
{
    //
    // GCM Intent Service
    //
    [Service]
    public class GCMIntentService : GCMBaseIntentService
    {
        /// <summary>
        /// Set by OnRegistered to the latest token; nothing else in this class reads it.
        /// </summary>
        public string RegistrationId;

        /// <summary>
        /// The sender id passed to the base class is the one registration is requested for.
        /// </summary>
        public GCMIntentService() : base("YOUR_GCM_SENDER_ID") { }

        protected override void OnRegistered(Context context, string registrationId)
        {
            try
            {
                RegistrationId = registrationId;

                // Only debuggable builds show the error toast in the completion handlers below;
                // other builds skip failures silently.
                var isDebugable = (Application.Context.ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) == ApplicationInfoFlags.Debuggable;

                var deviceId = App.LocalData.GetString("deviceId");
                // A device id is created when none is stored yet, and the token is sent when it
                // differs from the stored one, so a refreshed token reaches the server.
                if (string.IsNullOrEmpty(deviceId) || registrationId != App.LocalData.GetString("pushtoken"))
                {
                    // An existing device id is reused, so a token refresh keeps the same device
                    // identity on the server; a new GUID is made only on first registration.
                    string device = string.IsNullOrEmpty(deviceId) ? Guid.NewGuid().ToString() : deviceId;
                    App.LocalData.SetString("pushtoken", registrationId);
                    App.LocalData.SetString("deviceId", device);

                    // The Completed handler is attached before RegisterPushAsync is called, so the
                    // result of the call is not missed.
                    MobileCMSServiceClient client = Velrivel.AppLogic.WcfClient.Get();
                    client.RegisterPushCompleted += (object sender, RegisterPushCompletedEventArgs e) =>
                    {
                        if (e.Error != null && isDebugable)
                        {
                            Toast.MakeText(context, "Error when registering for push with branch. message: " + e.Error.Message, ToastLength.Long).Show();
                        }
                        else if (e.Error == null)
                            Log.Info("pushtoken", "succes");
                    };

                    // The token and device id are saved even when the token is empty, but the
                    // server is only contacted for a non-empty token.
                    if (!string.IsNullOrEmpty(registrationId))
                    {
                        //PUSH to server..
                        RegisterPushRequest registerPushRequest = new RegisterPushRequest
                        {
                            AppId = App.I.Config.AppId,
                            PushToken = registrationId,
                            Device = device,
                            BranchId = App.BranchData.GetSelectedBranchIdInt(),
                            App = "android",
                            Hash = DataHelper.PasswordHash(device + registrationId + "android" + App.I.Config.AppId + App.BranchData.GetSelectedBranchIdInt())
                        };

                        client.RegisterPushAsync(registerPushRequest);
                    }
                }

                // Storing "UNREGISTER" as the push token below makes the next OnRegistered see a
                // different token, which sends the real token to the server again.
                var doUnregister = App.LocalData.GetBool("needUnregister", false);
                if (doUnregister)
                {
                    var device = App.LocalData.GetString("deviceId");
                    var token = "UNREGISTER";

                    App.LocalData.SetString("pushtoken", token);
                    App.LocalData.SetBool("createnewpushtoken", true);
                    App.LocalData.SetBool("needUnregister", false);

                    MobileCMSServiceClient client = Velrivel.AppLogic.WcfClient.Get();
                    client.RegisterPushCompleted += (object sender, RegisterPushCompletedEventArgs e) =>
                    {
                        if (e.Error != null && isDebugable)
                        {
                            Toast.MakeText(context, "Error when registering for push with branch. message: " + e.Error.Message, ToastLength.Long).Show();
                        }
                        else if (e.Error == null)
                            Log.Info("pushtoken", "succes");
                    };

                    //PUSH to server..
                    RegisterPushRequest registerPushRequest = new RegisterPushRequest
                    {
                        AppId = App.I.Config.AppId,
                        PushToken = token,
                        Device = device,
                        BranchId = App.BranchData.GetSelectedBranchIdInt(),
                        App = "android",
                        Hash = DataHelper.PasswordHash(device + token + "android" + App.I.Config.AppId + App.BranchData.GetSelectedBranchIdInt())
                    };

                    // The hash covers the same fields as the request, e.g. device "d1", token
                    // "UNREGISTER", AppId 5 and branch 3 give the input "d1UNREGISTERandroid53".
                    client.RegisterPushAsync(registerPushRequest);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Nothing is sent to the server here; server-side unregistration only happens through the
        /// "needUnregister" path in OnRegistered.
        /// </summary>
        protected override void OnUnRegistered(Context context, string registrationId)
        {
            Log.Verbose("CMSApp-GCM", "GCM Unregistered: " + registrationId);
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            Log.Info("CMSApp-GCM", "GCM Message Received!");

            var msg = new StringBuilder();
            var alert = "";
            var extra = "";
            // msg collects every extra as "key=value" lines, while alert and extra remain empty
            // when the intent has no such keys.
            if (intent != null && intent.Extras != null)
            {
                foreach (var key in intent.Extras.KeySet())
                {
                    msg.AppendLine(key + "=" + intent.Extras.Get(key).ToString());

                    if (key.Equals("alert"))
                        alert = intent.Extras.Get(key).ToString();

                    if (key.Equals("extra"))
                        extra = intent.Extras.Get(key).ToString();
                }
            }

            // The full extras text and the alert are kept between calls, so the stored values
            // always describe the previous push.
            var lastMessage = App.LocalData.GetString("last_msg");
            var lastAlert = App.LocalData.GetString("last_alert");

            var lastDateMessage = long.Parse("0");
            if (lastDateMessage != 0 && !string.IsNullOrEmpty(lastMessage))
            {
                if (!string.IsNullOrEmpty(lastMessage) && lastMessage.Equals(msg.ToString()) && lastAlert.Equals(alert))
                {
                    //Same message sent just before.. ignore and return
                    var milliseconds = (DateTime.Now.Ticks - lastDateMessage) / TimeSpan.TicksPerMillisecond;
                    if (milliseconds < 300000)
                        return;
                }
            }

            //Set vars so this is the last sent message.
            App.LocalData.SetString("last_msg", msg.ToString());
            App.LocalData.SetString("last_alert", alert);

            // The comparison is exact, so this literal turns on both flags only when the extra
            // payload matches it character for character.
            if (extra == "{\"PI\":1}")
            {
                App.LocalData.SetBool("personal_inbox_push", true);
                App.LocalData.SetBool("show_notification_icon", true);
            }

            //Organize a Notification to view.
            ApplicationInfo applicationInfo;
            // The app's own label is used as the notification title, with "(unknown)" used if the
            // package lookup throws.
            try
            {
                applicationInfo = this.PackageManager.GetApplicationInfo(this.PackageName, 0);
            }
            catch
            {
                applicationInfo = null;
            }
            var applicationName = applicationInfo != null ? this.PackageManager.GetApplicationLabel(applicationInfo) : "(unknown)";

            CreateNotification(applicationName, alert);
        }

        /// <summary>
        /// The base class decides whether to retry; this override only adds a log entry.
        /// </summary>
        protected override bool OnRecoverableError(Context context, string errorId)
        {
            // Log Recoverable Errors and attempt to re-connect.
            Log.Warn("CMSApp-GCM", "Recoverable Error: " + errorId);

            return base.OnRecoverableError(context, errorId);
        }

        protected override void OnError(Context context, string errorId)
        {
            Log.Error("CMSApp-GCM", "GCM Error: " + errorId);
        }

        void CreateNotification(string title, string desc)
        {
            //Create notification
            var notIntent = PackageManager.GetLaunchIntentForPackage(PackageName);
            // NewTask is needed to start an activity from a service, and ClearTask replaces any
            // existing task, so tapping the notification opens the app on a fresh back stack.
            notIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            // The launched activity can read this extra to tell that it was opened from a
            // notification.
            notIntent.PutExtra("fromNotification", true);

            // With request code 0 and UpdateCurrent, a pending intent that is still outstanding is
            // reused with its extras refreshed, rather than a new one being created.
            var pendingIntent = PendingIntent.GetActivity(this, 0, notIntent, PendingIntentFlags.UpdateCurrent);

            var largeIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon_large);
            // A stored icon path replaces the bundled large icon, and the file is decoded as
            // 32-bit ARGB.
            var largeIconPath = App.LocalData.GetString("notificationiconpath");
            if (largeIconPath != string.Empty)
            {
                var btmfactoryoptions = new BitmapFactory.Options();
                btmfactoryoptions.InPreferredConfig = Bitmap.Config.Argb8888;
                largeIcon = BitmapFactory.DecodeFile(largeIconPath, btmfactoryoptions);
            }

            var builder = new Notification.Builder(this)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(desc)
                .SetAutoCancel(true)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetLargeIcon(largeIcon)
                .SetDefaults(NotificationDefaults.Vibrate);

            // The small status-bar icon depends on the configured app type, and any type not
            // listed falls back to the gym icon.
            switch (App.I.Config.AppType)
            {
                case AppType.BBC:
                    builder.SetSmallIcon(Resource.Drawable.notify_bbc);
                    break;
                case AppType.Center:
                    builder.SetSmallIcon(Resource.Drawable.notify_center);
                    break;
                case AppType.Student:
                    builder.SetSmallIcon(Resource.Drawable.notify_student);
                    break;
                default:
                    builder.SetSmallIcon(Resource.Drawable.notify_gym);
                    break;
            }

            var notification = builder.Build();
            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            // The id is taken from the built notification's hash code rather than a fixed value,
            // so a new push is normally shown next to earlier ones instead of replacing them.
            notificationManager.Notify(notification.GetHashCode(), notification);
        }
    }
}
