namespace Velrivel.App.Droid
{
    // As the Android build writes it for Resources/.
    public class Resource
    {
        public class Id
        {
            public const int toolbar = 2131230720;
        }

        public class Layout
        {
            public const int Tabbar = 2131296256;
            public const int Toolbar = 2131296257;
        }
    }
}
