namespace Velrivel.PushService
{
    // As the Android build writes it for Resources/.
    public class Resource
    {
        public class Drawable
        {
            public const int icon_large = 2130837504;
            public const int notify_bbc = 2130837505;
            public const int notify_center = 2130837506;
            public const int notify_gym = 2130837507;
            public const int notify_student = 2130837508;
        }
    }
}
