/*
 * Forms application class with no members of its own.
 */
namespace Velrivel.App
{
    public class App : Xamarin.Forms.Application
    {
    }
}
