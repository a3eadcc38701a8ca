/*
 * Starts an image pick through the MainActivity in Instance, which must be set first, and returns
 * the task of a new completion source stored there; a later call replaces that source, leaving any
 * earlier task uncompletable through it.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Velrivel.App.Droid;

namespace Velrivel.Droid.Implementations.CustomActivities
{
    public static class MediaPickerActivity
    {
        public static MainActivity Instance { get; set; }

        // Asks the gallery for an image; OnActivityResult completes the task.
        public static Task<Stream> GetImageStreamAsync()
        {
            var intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);

            Instance.PickImageTaskCompletionSource = new TaskCompletionSource<Stream>();
            Instance.StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), MainActivity.PickImageId);
            return Instance.PickImageTaskCompletionSource.Task;
        }
    }
}
