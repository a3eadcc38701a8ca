// Stand-in for the GCM client (GCMSharp.Client) and Google's push service (GcmServer), which calls the app's GCM service.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace GCMSharp.Client
{
    public static class GCMRegistrar
    {
        /// <summary>
        /// Empty here; the GCM client throws when the device cannot use GCM, and CheckManifest
        /// likewise when the manifest lacks its GCM entries.
        /// </summary>
        public static void CheckDevice(Context context) { }

        public static void CheckManifest(Context context) { }

        public static void Register(Context context, params string[] senderIds)
        {
            // Answers at once on the calling thread, unlike GCM, which replies later through an
            // intent.
            GcmServer.Report("registration_id", $"{context.PackageName}:{string.Join(",", senderIds)}:{Application.Context.GetHashCode()}");
        }
    }

    public abstract class GCMBaseIntentService : Service
    {
        readonly string[] senderIds;

        protected GCMBaseIntentService(params string[] senderIds) => this.senderIds = senderIds;

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);

        // Answers whether the registration is tried again.
        protected virtual bool OnRecoverableError(Context context, string errorId) => true;

        internal void Handle(Intent intent)
        {
            var (context, extras) = (Application.Context, intent.Extras);
            if (intent.Action != GcmServer.Registration)
                OnMessage(context, intent);
            else if (extras.TryGetValue("registration_id", out var id))
                OnRegistered(context, (string)id);
            else if (extras.TryGetValue("unregistered", out id))
                OnUnRegistered(context, (string)id);
            else if ((string)extras["error"] != "SERVICE_NOT_AVAILABLE")
                OnError(context, (string)extras["error"]);
            else if (OnRecoverableError(context, "SERVICE_NOT_AVAILABLE"))
                GCMRegistrar.Register(context, senderIds);
        }
    }

    public static class GcmServer
    {
        internal const string Registration = "com.google.android.c2dm.intent.REGISTRATION";

        // key: registration_id, unregistered or error.
        public static void Report(string key, string value) => Deliver(new Intent { Action = Registration, Extras = new() { [key] = value } });

        // The one phone here holds every registration id.
        public static void Send(string registrationId, Bundle data) => Deliver(new Intent { Action = "com.google.android.c2dm.intent.RECEIVE", Extras = data });

        static void Deliver(Intent intent)
        {
            var service = Application.Components.First(t => t.IsSubclassOf(typeof(GCMBaseIntentService)));
            ((GCMBaseIntentService)Activator.CreateInstance(service)).Handle(intent);
        }
    }
}
