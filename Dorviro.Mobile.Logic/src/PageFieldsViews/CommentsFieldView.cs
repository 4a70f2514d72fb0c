namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    using System;

    using Xamarin.Forms;

    using Application.Activity.Activity.Interview;

    /// <summary>
    /// A view for a comments field definition.
    /// </summary>
    public partial class CommentsFieldView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommentsFieldView"/> class.
        /// </summary>
        public CommentsFieldView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called when <see cref="P:Xamarin.Forms.BindableObject.BindingContext" /> has changed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is InterviewBaseViewModel viewModel)
            {
                viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Fires on a property change event.
        /// <para>Shows the label if the text length exceeds a length of 20, otherwise uses the text as the hint.</para>
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event information.</param>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reads the current BindingContext rather than sender, and ignores events while it is
            // not an InterviewBaseViewModel.
            if (!(this.BindingContext is InterviewBaseViewModel viewModel))
            {
                return;
            }

            // The property name must match the string the view model raises. Null or empty text
            // leaves the label and hint as they are.
            if (e.PropertyName == "QuestionTextComments" && !String.IsNullOrEmpty(viewModel.QuestionTextComments))
            {
                // A 21-character text shows the label, whose text comes from the XAML binding; 20
                // or fewer characters become the input hint.
                if (viewModel.QuestionTextComments.Length > 20)
                {
                    this.questionLbl.IsVisible = true;
                }
                else
                {
                    this.textInputLayout.Hint = viewModel.QuestionTextComments;
                }
            }
        }
    }
}
