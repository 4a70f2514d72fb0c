/*
 * Turns one PageQuestion into bindable state for a single question view. Assigning
 * CurrentPageQuestion, through the constructor or directly, runs Initialize. Initialize copies the
 * text and mandatory flag, then uses the QuestionName string to fill one case's option list,
 * default answer or phone length limits. Each property raises change notification on set, so the
 * bound view refreshes as Initialize writes them. Initialize writes only the properties of the
 * matching case, so values from an earlier question stay in place when the question is replaced.
 */
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities;
using Dorviro.Mobile.Data.Entities.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview
{
    public class DQViewModel: BindableViewModel
    {
        #region Attributes
        private string _questionText;
        private string _answerValue;
        private List<string> _listDropDown;
        private string[] _optionsYesNo;
        /// <summary>
        /// Backing field for CurrentPageQuestion. It is written only through that property's
        /// setter, so Initialize always runs after it changes.
        /// </summary>
        PageQuestion currentPageCuestion;
        private List<String> _optionsMultipleAnswers;
        private string _countryPhoneCodeSelected;
        private List<string> _countryCodes;
        private List<string> _countries;
        private int _phoneNumberMinLength;
        private int _phoneNumberMaxLength;
        private bool _isMandatory;
        #endregion

        #region Constructor
        /// <summary>
        /// Routes through the property setter so the view model is populated immediately. A null
        /// pageQuestion throws in Initialize, which reads isMandatory without a check.
        /// </summary>
        public DQViewModel(PageQuestion pageQuestion)
        {

            CurrentPageQuestion = pageQuestion;
        }

        /// <summary>
        /// Leaves every property at its default until CurrentPageQuestion is assigned.
        /// </summary>
        public DQViewModel()
        { }
        #endregion

        #region Helper Properties

        /// <summary>
        /// The setter re-runs Initialize on every assignment, even of the same instance. It raises
        /// no change notification for CurrentPageQuestion itself.
        /// </summary>
        public PageQuestion CurrentPageQuestion
        {
            get { return currentPageCuestion; }
            set
            {
                currentPageCuestion = value;
                Initialize();

            }
        }

        public string QuestionText
        {
            get => _questionText;
            set { _questionText = value; OnPropertyChanged(nameof(QuestionText)); }
        }

        public string AnswerValue
        {
            get => _answerValue;
            set { _answerValue = value; OnPropertyChanged(nameof(AnswerValue)); }
        }

        public List<string> ListDropDown
        {
            get => _listDropDown;
            set
            {
                _listDropDown = value;
                OnPropertyChanged(nameof(ListDropDown));

            }
        }

        public string[] OptionsYesNo
        {
            get => _optionsYesNo;
            set
            {
                _optionsYesNo = value;
                OnPropertyChanged(nameof(OptionsYesNo));

            }
        }

        public List<String> OptionsMultipleAnswers
        {
            get => _optionsMultipleAnswers;
            set
            {
                _optionsMultipleAnswers = value;
                OnPropertyChanged(nameof(OptionsMultipleAnswers));

            }
        }

        public string CountryPhoneCodeSelected
        {
            get => _countryPhoneCodeSelected;
            set
            {
                _countryPhoneCodeSelected = value;
                OnPropertyChanged(nameof(CountryPhoneCodeSelected));

            }
        }

        public List<string> CountryCodes
        {
            get => _countryCodes;
            set
            {
                _countryCodes = value;
                OnPropertyChanged(nameof(CountryCodes));

            }
        }

        public List<string> Countries
        {
            get => _countries;
            set
            {
                _countries = value;
                OnPropertyChanged(nameof(Countries));

            }
        }

        public int PhoneNumberMinLength
        {
            get => _phoneNumberMinLength;
            set
            {
                _phoneNumberMinLength = value;
                OnPropertyChanged(nameof(PhoneNumberMinLength));

            }
        }

        public int PhoneNumberMaxLength
        {
            get => _phoneNumberMaxLength;
            set
            {
                _phoneNumberMaxLength = value;
                OnPropertyChanged(nameof(PhoneNumberMaxLength));

            }
        }

        public bool IsMandatory
        {
            get => _isMandatory;
            set
            {
                _isMandatory = value;
                OnPropertyChanged(nameof(IsMandatory));
            }
        }
        #endregion

        #region Lifecycle
        private void Initialize()
        {
            // Mandatory questions get a trailing asterisk except LabelFieldView; for example,
            // mandatory "Name" becomes "Name*". QuestionName is only compared when isMandatory is
            // true, so a null name throws only for mandatory questions.
            QuestionText = CurrentPageQuestion.isMandatory && !CurrentPageQuestion.QuestionName.Equals("LabelFieldView") ? CurrentPageQuestion.QuestionText + "*" : CurrentPageQuestion.QuestionText;
            IsMandatory = CurrentPageQuestion.isMandatory;
            // Matching uses exact, case-sensitive strings. Names not listed here get only the text
            // and mandatory flag, and a null name matches no case.
            switch (CurrentPageQuestion.QuestionName)
            {
                case "DropdownFieldView":
                    // Options are split on commas with empty pieces dropped, then each piece is
                    // trimmed. For example, "Red, Blue,,Green " gives Red, Blue, Green. A piece of
                    // spaces only survives as an empty string: " ,A" gives "" and "A". Null
                    // Options gives an empty list.
                    var simpleOptions = CurrentPageQuestion.Options!=null?CurrentPageQuestion.Options.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries).ToList(): new List<string>();
                    ListDropDown = simpleOptions.Select(o => o.Trim()).ToList();
                    break;
                case "YesNoFieldView":
                    // Both answers must be non-null; otherwise OptionsYesNo becomes null rather
                    // than a partial array.
                    OptionsYesNo = CurrentPageQuestion.Answer1 != null && CurrentPageQuestion.Answer2 != null ? new string[] { CurrentPageQuestion.Answer1.Trim(), CurrentPageQuestion.Answer2.Trim() } : null;
                    break;
                case "MultipleAnswersFieldView":
                // Both names use the same comma parsing as the dropdown but fill
                // OptionsMultipleAnswers instead.
                case "MultipleChoiceFieldView":
                    var options = CurrentPageQuestion.Options != null ? CurrentPageQuestion.Options.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();
                    OptionsMultipleAnswers =options.Select(o => o.Trim()).ToList();
                    break;
                case "DatePickerFieldView":
                    // Defaults the answer to today's date as a string in the current culture's
                    // short date format.
                    AnswerValue = DateTime.Now.ToShortDateString();
                    break;
                case "PhoneFieldView":
                    // Clears any earlier answer and copies the length limits. The country lists
                    // and selected code are not set here.
                    AnswerValue = string.Empty;
                    PhoneNumberMinLength = CurrentPageQuestion.PhoneNumberMinLength;
                    PhoneNumberMaxLength = CurrentPageQuestion.PhoneNumberMaxLength;
                    break;
            }


        }
        #endregion
    }

}
