// Plays the phone: installs and launches the app, then picks an image and receives a push message.
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using GCMSharp.Client;
using MobileCMS;
using Velrivel.App.Droid;
using Velrivel.Droid.Implementations.CustomActivities;
using Velrivel.PushService;
using App = Velrivel.AppLogic.Base.App;

// Starts the local SOAP listener at the configured service URL before the app launches, so the
// registration sent during start-up has a place to arrive.
using var cms = new MobileCMSService(App.I.Config.ServiceUrl);
// At 28, as in the tests at 21, the status bar is expected to get a colour; at 19 the tests expect
// none.
Build.VERSION.SdkInt = 28;
Application.Install(typeof(MainActivity), typeof(GCMIntentService));
var activity = Application.Launch();
Console.WriteLine("Status bar: " + activity.Window.StatusBarColor);

var device = App.LocalData.GetString("deviceId");
// Waits up to 10 seconds; if the device never appears, the indexer on the next line throws
// KeyNotFoundException.
SpinWait.SpinUntil(() => cms.Registrations.ContainsKey(device), 10000);
Console.WriteLine($"CMS service: {device} has token {cms.Registrations[device]}");

var pick = MediaPickerActivity.GetImageStreamAsync();
var image = AppContext.BaseDirectory + "Resources/drawable/icon.png";
activity.DispatchActivityResult(activity.RequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file://" + image) });
Console.WriteLine("Picked image: " + pick.Result.Length + " bytes");

GcmServer.Send(cms.Registrations[device], new Bundle { ["alert"] = "Your class starts in an hour", ["extra"] = "{\"PI\":1}" });
