/*
 * Editor page that binds to an AudiobookEditorPageViewModel, optionally built from a file path,
 * and sends its Save and Save As buttons to that view model's export commands. Leaving the page
 * asks for confirmation, then clears FileService before popping.
 */
using System;
using System.Threading.Tasks;
using MediaPlaylistCreator.ViewModel;
using MediaPlaylistCreator.Views;
using Xamarin.Forms;

namespace MediaPlaylistCreator
{
	public partial class MainPage : ContentPage
	{		
		public MainPage()
		{
			InitializeComponent();
			BindingContext = new AudiobookEditorPageViewModel(null);
		}

		public MainPage(string filePath)
		{
			InitializeComponent();
			BindingContext = new AudiobookEditorPageViewModel(filePath);
		}

		void ButtonBack_Clicked(object sender, EventArgs e)
		{
			Back();
		}

		async void Back()
		{
			// DisplayAlert returns true for "Back" and false for "Review Changes", which keeps the
			// page open.
			bool answer = await DisplayAlert("Are you sure you want to quit?", "Your changes to the current document will be lost if not saved", "Back", "Review Changes");
			if (answer)
			{
				Services.FileService.Clears();
				await Navigation.PopAsync();
			}
		}

		//Save As...
		async void SaveAs_Button(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			// The animation is awaited, so the export starts only after about 250 ms of press
			// feedback.
			await btn.ScaleTo(0.9, 50);
			await Task.Delay(100);
			await btn.ScaleTo(1, 100);

			var viewModel = (AudiobookEditorPageViewModel)BindingContext;
			viewModel.ExportMediaPlaylistAsCommand.CanExecute(null);
			viewModel.ExportMediaPlaylistAsCommand.Execute(null);
		}

		//Save
		async void Save_Button(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			await btn.ScaleTo(0.9, 50);
			await Task.Delay(100);
			await btn.ScaleTo(1, 100);

			var viewModel = (AudiobookEditorPageViewModel)BindingContext;
			viewModel.ExportMediaPlaylistCommand.CanExecute(null);
			viewModel.ExportMediaPlaylistCommand.Execute(null);
		}
	}
}
