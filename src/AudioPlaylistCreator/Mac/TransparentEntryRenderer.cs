/*
 * Registers this renderer for every Xamarin.Forms Entry on macOS and switches off the native text
 * field's border each time a new element is attached.
 */
using Xamarin.Forms.Platform.MacOS;
using AppKit;
using Xamarin.Forms;
using AudioPlaylistCreator.Mac;

[assembly: ExportRenderer(typeof(Entry), typeof(TransparentEntryRenderer))]

namespace AudioPlaylistCreator.Mac
{
    public class TransparentEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Skipped when the element is only being detached.
            if (e.NewElement != null)
            {
                if (Control != null)
                {
                    Control.Bordered = false;
                }
            }
        }
    }
}
