/*
 * Backs the consent letter popup: it loads the consent letter settings and exposes accept and
 * reject commands. TermsAccepted has no field of its own; it reads and writes the ConsentLetter
 * flag on the survey held by the interview service, so the choice stays on that shared survey.
 * Accepting sets the flag to true and closes all popups. Rejecting sets it to false, closes all
 * popups and then opens an OTP popup bound to a new OTPViewModel built from the interview
 * navigation view model and CountryCodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Logic.Application.Login.OTP;
using Dorviro.Mobile.Logic.Application.Main.Main;
using Dorviro.Mobile.Logic.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.ConsumerProfile
{
    public class ConsentLetterViewModel: BindableViewModel
    {
        protected InterviewService _interviewService;
        private bool _termsChecked = false;
        private InterviewNavigationViewModel _interviewNavigationViewModel;

        public ITranslationService T { get; set; }
        public List<string> CountryCodes { get; set; }

        /// <summary>
        /// _interviewService must be resolved before LoadSettings runs, because LoadSettings reads
        /// CurrentSurvey through it.
        /// </summary>
        public ConsentLetterViewModel(GeneralSettings settings, InterviewNavigationViewModel interviewNavigationViewModel)
        {
            T = DependencyResolver.Current.Get<ITranslationService>();
            T.Initialize(nameof(ConsentLetterPopup));
            
            _interviewService = DependencyResolver.Current.Get<InterviewService>();
            LoadSettings(settings);
            _interviewNavigationViewModel = interviewNavigationViewModel;
            Comment= settings.CommentConsentLetterQuestion;
        }
       public string Comment { get; }

        public bool IsTermsCheckVisible { get; private set; }
        public string CheckTermsText { get; private set; }
        public bool TermsAccepted
        {
            get =>  _interviewService.CurrentSurvey.ConsentLetter;
            private set => _interviewService.CurrentSurvey.ConsentLetter = value;
        }

        public bool TermsChecked
        {
            get => _termsChecked;
            set
            {
                _termsChecked = value;
                OnPropertyChanged(nameof(TermsChecked));
            }
        }

        /// <summary>
        /// The accept command can run only while TermsChecked is true. When the terms check is
        /// disabled, LoadSettings starts TermsChecked at true, so accepting is possible right away.
        /// </summary>
        public ICommand AcceptConsentLetterCommand => new AsyncRelayCommand(OnAcceptAsync, () => TermsChecked, this);

        public ICommand RejectConsentLetterCommand => new AsyncRelayCommand(OnRejectAsync);

        private async Task OnAcceptAsync()
        {
            TermsAccepted = true;
            await PopupNavigation.Instance.PopAllAsync();
        }

        private async Task OnRejectAsync()
        {
            TermsAccepted = false;
            // The OTP page is built before the popup stack is cleared, so it can be pushed right
            // after. Null is passed for the second and third OTPViewModel arguments.
            OTPPopup page = new OTPPopup
            {
                BindingContext = new OTPViewModel(_interviewNavigationViewModel, null,null,CountryCodes)
            };

            await PopupNavigation.Instance.PopAllAsync();
            await PopupNavigation.Instance.PushAsync(page);
        }

        private void LoadSettings(GeneralSettings settings)
        {
            IsTermsCheckVisible = settings.EnableConsentLetterTermsCheck;
            CheckTermsText = settings.ConsentLetterTermsText ?? string.Empty;
            // Example: with the check enabled and a survey not yet consented, TermsChecked starts
            // false until the user ticks it. With the check disabled, it starts true whatever the
            // survey holds.
            TermsChecked = settings.EnableConsentLetterTermsCheck ? _interviewService.CurrentSurvey.ConsentLetter : true;
            TermsAccepted = _interviewService.CurrentSurvey.ConsentLetter;
        }
    }
}
