/*
 * Numeric entry view that shows the question text from a DQViewModel binding context, subscribing
 * to the view model's PropertyChanged when the context is set and updating the view only when
 * QuestionText changes.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumericFieldView : ContentView
    {
        public NumericFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as-cast gives null for any other context type, so no handler is attached then.
            var viewModel = BindingContext as DQViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }


        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is DQViewModel)
            {
                var viewModel = BindingContext as DQViewModel;

                // Other property changes are ignored, and null or empty text leaves the view
                // unchanged.
                if (e.PropertyName == nameof(DQViewModel.QuestionText))
                {
                    if (!(String.IsNullOrEmpty(viewModel.QuestionText)))
                    {
                        // A 25-character question makes questionLbl visible and keeps the
                        // placeholder, while one of 20 characters or fewer becomes the entry's
                        // placeholder instead.
                        if (viewModel.QuestionText.Length > 20)
                            questionLbl.IsVisible = true;
                        else
                            numentry.Placeholder = viewModel.QuestionText;

                    }
                }
            }
        }


    }


}
