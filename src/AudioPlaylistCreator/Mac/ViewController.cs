/*
 * Declares a class registered natively as ViewController, holding only an empty outlet-release
 * method.
 */
using AppKit;
using Foundation;

namespace AudioPlaylistCreator.Mac
{
    [Register("ViewController")]
    internal class ViewController
    {
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
