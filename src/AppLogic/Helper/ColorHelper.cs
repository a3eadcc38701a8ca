using Xamarin.Forms;

namespace Velrivel.Views.Helper
{
    public static class ColorHelper
    {
        // Scales R, G and B by (100 - amount) percent; alpha is kept.
        public static Color DarkenColor(Color color, int amount)
        {
            var factor = (100 - amount) / 100.0;
            return new Color(color.R * factor, color.G * factor, color.B * factor, color.A);
        }
    }
}
