/*
 * Receives a link string through navigation and exposes it as the bindable Source, while the back
 * command closes the modal page.
 */
using Dorviro.Mobile.Core.Attributes;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Logic.Application.Shared.Templates;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Web
{
	[ScreenKey("OtherMultimediaContent")]
	public class WebPlayerViewModel : ThemableViewModel
	{
		private string _source;

		#region Propertiess

		public string Source
		{
			get { return _source; }
			set
			{
				_source = value; 
				OnPropertyChanged("Source");
			}
		}
		#endregion

		#region commands
		public ICommand BackCommand
		{
			get
			{
				// Each read builds a new command instance, and Validate() decides whether it can
				// run.
				return new AsyncRelayCommand(OnBackAsync, () => Validate(), this);
			}
		}
		#endregion

		public override Task OnNavigatedAsync(object parameter)
		{
			// A parameter that is not a string, or is blank, is ignored, so Source keeps its
			// previous value, which is null at first.
			if (parameter is string link)
			{
				if (!string.IsNullOrWhiteSpace(link))
				{
					Source = link;
				}
			}
			// Nothing here is asynchronous, so the method returns a task that has already
			// completed.
			return Task.FromResult(0);
		}

		public async Task OnBackAsync()
		{
			await NavigationService.GoBackModalAsync();
		}
	}
}
