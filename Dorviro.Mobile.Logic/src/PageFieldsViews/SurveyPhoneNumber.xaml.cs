/*
 * Updates a phone-number survey field from its bound interview view model: property-change
 * notifications decide whether the question label shows, what the entry's placeholder reads, and
 * whether the phone-code entry is marked mandatory.
 */
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Dorviro.Mobile.Logic.Application.Activity.Activity.Interview;

namespace Dorviro.Mobile.Logic.PageFieldsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPhoneNumber
    {
        public SurveyPhoneNumber()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context is not listened to.
            if (BindingContext is InterviewBaseViewModel vm)
            {
                vm.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BindingContext is reread, so the view model bound now is used, not the sender.
            if (BindingContext is InterviewBaseViewModel vm)
            {
                switch (e.PropertyName)
                {
                    case "QuestionValuePhoneNumber":
                        // A null or empty question changes nothing.
                        if (!string.IsNullOrEmpty(vm.QuestionValuePhoneNumber))
                        {
                            // Over 20 characters, the question shows in the label; at 20 or fewer,
                            // say 12, it becomes the entry's placeholder hint.
                            if (vm.QuestionValuePhoneNumber.Length > 20)
                            {
                                questionLbl.IsVisible = true;
                            }
                            else
                            {
                                entry.ShowHint = true;
                                entry.Placeholder = vm.QuestionValuePhoneNumber;
                            }
                        }

                        break;

                    case "IsMandatoryGlobalPhoneNumber":
                        // False leaves any earlier marking in place; nothing here removes it.
                        if (vm.IsMandatoryGlobalPhoneNumber)
                        {
                            // The asterisk goes after the current placeholder, "Country code".
                            entryPhoneCode.MarkMandatory();
                        }

                        break;
                }
            }
        }
    }
}
