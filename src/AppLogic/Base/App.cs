/*
 * Keeps process-wide state in static singletons that the initializers create once: App.I carries
 * the Config, and LocalData, BranchData, Settings and Logic are shared objects. Config starts as
 * app 1 of type Gym, not in-app, at a local service URL, and its setters let callers change it;
 * Logic just reads InApp from it.
 */
using Xamarin.Forms;

namespace Velrivel.AppLogic.Base
{
    // Plain static state: a push can start the process without the Forms app.
    public class App
    {
        public static App I { get; } = new App();
        public static LocalData LocalData { get; } = new LocalData();
        public static BranchData BranchData { get; } = new BranchData();
        public static Settings Settings { get; } = new Settings();
        public static Logic Logic { get; } = new Logic();

        public Config Config { get; } = new Config();
    }

    public enum AppType { BBC, Center, Student, Gym }

    public class Config
    {
        public int AppId { get; set; } = 1;
        public AppType AppType { get; set; } = AppType.Gym;
        public bool InApp { get; set; }
        public string ServiceUrl { get; set; } = "http://localhost:5180/MobileCMSService.svc";
    }

    public class Logic
    {
        public bool AppIsInApp() => App.I.Config.InApp;
    }

    public class Settings
    {
        public Color NavigationBarColor { get; set; } = Color.FromHex("#1565C0");
    }
}
