using System;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Data.Entities;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Dorviro.Mobile.Storage.Core.Services;
using System.Diagnostics;
using System.Net.Http;
using Xamarin.Essentials;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Core;
using System.Linq;
using System.Net;

namespace Dorviro.Mobile.Logic.Services
{
    public class OTPService : BindableViewModel
    {
        private readonly IConfigurationService _configurationService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDatabaseService _databaseService;
        private readonly IHttpService _httpService;

        private OTP _activity;
        public OTP CurrentActivity
        {
            get => _activity;
            protected set
            {
                _activity = value;
                OnPropertyChanged();
            }
        }

        public OTPService(IDatabaseService databaseService, IConfigurationService configurationService, IHttpService httpService, IAuthenticationService authenticationService)
        {
            _httpService = httpService;
            _databaseService = databaseService;
            _configurationService = configurationService;
            _authenticationService = authenticationService;
        }

        public async Task<OTP> SendOTP(OTP CurrentActivity, bool retried = false)
        {
            try
            {
                if (HasConnection())
                {
                    if (CurrentActivity != null)
                    {
                        var activityRepository = _databaseService.GetRepository<OTP>();
                        if (!CurrentActivity.Id.HasValue)
                        {
                            await activityRepository.SaveAsync(CurrentActivity);
                        }
                        else
                        {
                            var localActivity = (await activityRepository.GetAllAsync()).FirstOrDefault(c => c.Id == CurrentActivity.Id);
                            await activityRepository.RemoveAsync(CurrentActivity);
                            await activityRepository.SaveAsync(CurrentActivity);
                        }

                        SendOTP otpRequest = new SendOTP();
                        otpRequest.UserId = CurrentActivity.UserId;
                        otpRequest.PhoneNo = CurrentActivity.ContactNo;
                        otpRequest.Message = CurrentActivity.Message;
                        var response = await _httpService.PostAsync<SendOTP, HttpResponseMessage>("/api/v1/otp-config/sendotp", otpRequest);

                    }
                }
            }
            catch (Exception e)
            {
                Debugger.Break();
                // A refused token is renewed and the code sent once more; any other failure
                // reaches the caller, so a code that did not go out is not taken as sent.
                if (!retried && e is HttpRequestException && e.Message.StartsWith("401"))
                {
                    if (HasConnection())
                    {
                        await _authenticationService.RefreshTokenAsync();
                        return await SendOTP(CurrentActivity, true);
                    }
                }
                throw;
            }

            return CurrentActivity;
        }

        public bool HasConnection()
        {
            var current = Connectivity.NetworkAccess;

            return current == NetworkAccess.Internet;
        }
    }
}
