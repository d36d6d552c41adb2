/*
 * Chapter add and delete button handlers in this XAML view each play a short press animation on
 * the tapped button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;

namespace MediaPlaylistCreator.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPlaylistView : ContentView

    {
        public InfoPlaylistView()
        {
            InitializeComponent();
        }





        /* ANIMAZIONI */
        public async void ButtonConfig(object sender, EventArgs e)
        {
            // Cast throws if the sender is not a Button.
            Button button = (Button)sender;
            // Press effect: 90% scale in 50 ms, 100 ms hold, back to full size in 100 ms.
            await button.ScaleTo(0.9, 50);
            await Task.Delay(100);
            await button.ScaleTo(1, 100);
        }

        private void Add_Chapter(object sender, EventArgs e)
        { //AD OGNI BOTTONE METTI ANIMAZIONE
            ButtonConfig(sender, e);

        }

        private void Delete_Chapter(object sender, EventArgs e)
        { //AD OGNI BOTTONE METTI ANIMAZIONE
            ButtonConfig(sender, e);

        }
    }
}
