/*
 * Base view model for pages. It supplies change notification for busy state, interview button text
 * and the translation service, validation through data annotations, and empty virtual hooks for
 * initialization, navigation and the interview flow. PageBuilderService fills NavigationService,
 * DiagnosticService, DependencyService and T before calling InitializeAsync, so derived classes
 * can rely on them there. Long-running work goes through TryRun, which brackets it with IsBusy and
 * hands failures to the diagnostic service.
 */
using Dorviro.Mobile.Core.Application.ViewModels;
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.Services.IoC;
using Dorviro.Mobile.Core.Services.UI;
using Dorviro.Mobile.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using IValidatableObject = Dorviro.Mobile.Core.Application.ViewModels.IValidatableObject;

namespace Dorviro.Mobile.Infrastructure.ViewModels
{
    public class BasePageViewModel : BindableViewModel, IViewModel, IValidatableObject
    {
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set 
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            } 
        }
        public virtual bool MustCloseInterview { get; set; }
        private string _interviewButtonText;
        public string InterviewButtonText
        {
            get { return _interviewButtonText; }
            set
            {
                _interviewButtonText = value;
                OnPropertyChanged("InterviewButtonText");
            }
        }
        /// <summary>
        /// These are plain auto-properties, so changes to the page counters raise no
        /// PropertyChanged.
        /// </summary>
        public int CurrentPageId { get; set; }
        public int TotalPages { get; set; }
        public INavigationService NavigationService { get; set; }
        public IDiagnosticService DiagnosticService { get; set; }
        private ITranslationService _t;
        public ITranslationService T
        {
            get { return _t; }
            set 
            { 
                _t = value;
                // Raises PropertyChanged so bindings that read translations through T update when
                // the service is replaced.
                OnPropertyChanged("T");
            }
        }
        public IDependencyResolver DependencyService { get; set; }
        public bool IsValid { get; set; }

        public virtual bool Validate()
        {
            try
            {
                var context = new ValidationContext(this, null, null);
                // With all properties validated, the first failing attribute throws
                // ValidationException and leads to the false branch.
                Validator.ValidateObject(this, context, true);
                // IsValid is posted to the main thread, so right after return it may still hold
                // the previous result.
                Device.BeginInvokeOnMainThread(() => IsValid = true);
                return true;
            }
            catch (ValidationException e)
            {
                Device.BeginInvokeOnMainThread(() => IsValid = false);
                return false;
            }
        }
        public virtual Task<bool> ValidateAsync()
        {
            return Task.FromResult(Validate());
        }
        /// <summary>
        /// Validates one value against the attributes of the named property, defaulting to the
        /// caller's name; an empty list means it passed.
        /// </summary>
        protected virtual IEnumerable<ValidationResult> ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            var context = new ValidationContext(this, null, null) { MemberName = propertyName };
            var results = new List<ValidationResult>();
            Validator.TryValidateProperty(value, context, results);
            return results;
        }
        #region Other
        protected async Task TryRun(Func<Task> body, bool newThread = false)
        {
            try
            {
                this.IsBusy = true;
                if (newThread)
                {
                    // newThread starts the body on the thread pool; IsBusy is set before and reset
                    // after either way.
                    await Task.Run(body);
                }
                else
                {
                    await body();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; callers only see the task complete after the
                // diagnostic service handled it.
                await DiagnosticService.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region IValidatableObject implementation

        /// <summary>
        /// The explicit members forward to the virtual ones, so overrides in derived classes also
        /// apply through the interface.
        /// </summary>
        bool IValidatableObject.IsValid => IsValid;

        IEnumerable<ValidationResult> IValidatableObject.ValidateProperty(object value, string propertyName)
        {
            return ValidateProperty(value, propertyName);
        }

        Task<bool> IValidatableObject.ValidateAsync()
        {
            return ValidateAsync();
        }

        bool IValidatableObject.Validate()
        {
            return Validate();
        }
        #endregion

        /// <summary>
        /// These return completed tasks by default; derived view models override only the hooks
        /// they need.
        /// </summary>
        public virtual Task InitializeAsync()
        {
            return Task.FromResult(0);
        }


        public virtual Task OnNavigatedAsync(object parameter)
        {
            return Task.FromResult(0);
        }

        public virtual Task OnContinueAsync()
        {
            return Task.FromResult(0);
        }
        public virtual Task OnFinishAsync()
        {
            return Task.FromResult(0);
        }
        public virtual Task NoCaseInterview()
        {
            return Task.FromResult(0);
        }
    }
}
