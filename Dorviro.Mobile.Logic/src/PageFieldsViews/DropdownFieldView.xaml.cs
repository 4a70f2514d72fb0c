/*
 * Drives a Xamarin.Forms dropdown question from a DQViewModel: once that model becomes the binding
 * context, the view listens to its PropertyChanged and shows or hides the question label, dropdown
 * placeholder and error label as the question text or option list changes.
 */
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DropdownFieldView : ContentView
  {
    public DropdownFieldView()
    {
      InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      if (BindingContext is DQViewModel model)
      {
        model.PropertyChanged += ViewModel_PropertyChanged;
      }
    }

    void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if(BindingContext is DQViewModel viewModel)
      {
        switch (e.PropertyName)
        {
          case nameof(DQViewModel.QuestionText):
            {
              if (!string.IsNullOrEmpty(viewModel.QuestionText))
              {
                // Text over 20 characters shows the separate question label; shorter text, such as
                // 12 characters, becomes the dropdown placeholder instead.
                if (viewModel.QuestionText.Length > 20)
                {
                  questionLbl.IsVisible = true;
                }
                else
                {
                  dropdown.Placeholder = viewModel.QuestionText;
                }
              }
              break;
            }
          case nameof(DQViewModel.ListDropDown):
            {
              // A null or empty list hides the dropdown and shows both labels; otherwise the
              // dropdown returns and the error hides, leaving the question label as it was.
              if (viewModel.ListDropDown == null || viewModel.ListDropDown.Count == 0)
              {
                dropdown.IsVisible = false;
                errorLbl.IsVisible = true;
                questionLbl.IsVisible = true;
              }
              else
              {
                dropdown.IsVisible = true;
                errorLbl.IsVisible = false;
              }
              break;
            }
        }
      }
    }
  }
}
