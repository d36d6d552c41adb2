/*
 * Defines an AppKit view controller registered natively as ViewController, which wraps an existing
 * native object through its handle constructor and has no outlets to release.
 */
using System;

using Foundation;
using AppKit;

namespace AudioPlaylistCreator.Mac.en.lproj
{
    [Register("ViewController")]
    public class ViewController : NSViewController
    {
        public ViewController(IntPtr handle) : base(handle)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
