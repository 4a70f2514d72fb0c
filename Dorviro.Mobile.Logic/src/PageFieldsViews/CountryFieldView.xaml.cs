/*
 * Shows a country entry whose labels follow its DQViewModel. Each new binding context gets a
 * PropertyChanged handler, so the model can change the view. QuestionText either becomes the entry
 * placeholder or reveals the question label. The Countries list switches between the entry and an
 * error label.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryFieldView : ContentView
    {
        public CountryFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            //Need to add event in order to be able to change the value from the Model
            if (BindingContext is DQViewModel ViewModel)
            {
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler rereads BindingContext instead of using sender, so it acts on whatever
            // context is current.
            if (BindingContext is DQViewModel ViewModel)
            {
                switch (e.PropertyName)
                {
                    case "QuestionText":
                        if (string.IsNullOrEmpty(ViewModel.QuestionText)) { return; };
                        // Text over 20 characters (e.g. 25) shows questionLbl and leaves the
                        // placeholder unchanged.
                        if (ViewModel.QuestionText.Length > 20) { this.questionLbl.IsVisible = true; return; };
                        this.entryCountries.Placeholder = ViewModel.QuestionText;
                        break;
                    case "Countries":
                        if ((ViewModel.Countries == null)||(ViewModel.Countries.Count == 0)) { this.entryCountries.IsVisible = false; this.errorLbl.IsVisible = true; this.questionLbl.IsVisible = true; return; };
                        // A non-empty list restores the entry, but questionLbl keeps whatever
                        // visibility it had.
                        this.entryCountries.IsVisible = true; this.errorLbl.IsVisible = false;
                        break;
                }

            }
        }
    }
}
