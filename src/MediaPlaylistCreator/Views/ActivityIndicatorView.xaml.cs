/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaPlaylistCreator.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicatorView : ContentView

    {

        public ActivityIndicatorView()
        {

            InitializeComponent();


        }


    }
}
