/*
 * Adjusts an input field's layout to the length of a question held by a DQViewModel. When the
 * binding context changes, the view subscribes to the view model's property notifications. Each
 * later QuestionText change then either shows a separate question label or puts the question in
 * the input's hint.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using System;
using System.ComponentModel;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsDQFieldView : ContentView
    {
        public CommentsDQFieldView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as cast yields null for any other binding context type, so such contexts get no
            // subscription.
            DQViewModel viewModel = BindingContext as DQViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }


        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (BindingContext is DQViewModel)
            {
                DQViewModel viewModel = BindingContext as DQViewModel;
                // Only QuestionText notifications are handled. A null or empty question leaves
                // both controls unchanged.
                if (e.PropertyName == "QuestionText")
                {
                    if (!String.IsNullOrEmpty(viewModel.QuestionText))
                    {
                        // The 20-character cut-off is exclusive: a 21-character question shows
                        // questionLbl, while one of exactly 20 characters becomes the hint.
                        if (viewModel.QuestionText.Length > 20)
                        {
                            questionLbl.IsVisible = true;
                        }
                        else
                        {
                            textInputLayout.Hint = viewModel.QuestionText;
                        }
                    }
                }
            }
        }
    }

}
