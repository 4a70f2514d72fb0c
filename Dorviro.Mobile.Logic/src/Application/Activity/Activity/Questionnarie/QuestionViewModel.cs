/*
 * Holds one questionnaire question's text, options, theme and the user's answer for data binding.
 * Only Theme and AnswerValue raise change notifications, so changes to the other properties after
 * binding are not announced by this class.
 */
using System;
using System.Collections.Generic;
using CodingSeb.ExpressionEvaluator;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    public class QuestionViewModel: BindableViewModel, IDisposable
    {
        private ThemeService _theme;
        public ThemeService Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                OnPropertyChanged();
            }
        }
        public int Id { get; set; }
        public string QuestionType { get; set; }
        public int ScreenNumber { get; set; }
        public int QuestionOrder { get; set; }
        public string QuestionValue { get; set; }
        public string OptionOne { get; set; }
        public string OptionTwo { get; set; }
        public IList<string> ListDropDown { get; set; }

        private string _answerValue;
        public string AnswerValue
        {
            get => _answerValue;
            set
            {
                _answerValue = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Nullable, so null is a third state beside true and false. Nothing in this class sets it.
        /// </summary>
        public bool? IsResponseResult { get; set; }
        /// <summary>
        /// These link to child questions of the same type, so questions can form a tree. Dispose
        /// neither clears nor disposes them.
        /// </summary>
        public QuestionViewModel ResponseQuestion1 { get; set; }
        public QuestionViewModel ResponseQuestion2 { get; set; }

        public QuestionViewModel(ThemeService themeService)
        {
            Theme = themeService;
        }

        /// <summary>
        /// Declared with new, so it hides the base method. Calls through this class's IDisposable
        /// reach it, but calls through a BindableViewModel reference run only the base version.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            QuestionType = null;
            QuestionValue = null;
            OptionOne = null;
            OptionTwo = null;
            ListDropDown = null;
            AnswerValue = null;
        }
    }
}
