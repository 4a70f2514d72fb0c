/*
 * Saves a one-time-code record locally and, when the device has internet access, posts its user
 * id, contact number and message to the send endpoint. A record without an Id is saved as new, and
 * one with an Id is removed and saved again. When offline or given null, nothing is saved or sent,
 * and the argument is returned unchanged. A failed request whose message starts with "401" leads
 * to one token refresh and a single retry; every other failure is rethrown to the caller.
 * CurrentActivity raises a property-change notification whenever it is set.
 */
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

        public async Task<OTP> SendOTP(OTP otp, bool retried = false)
        {
            try
            {
                if (HasConnection())
                {
                    if (otp != null)
                    {
                        var otpRepository = _databaseService.GetRepository<OTP>();
                        // No Id means the record has not been stored yet; with an Id, the stored
                        // copy is deleted and saved again, so the saved row matches the current
                        // values.
                        if (!otp.Id.HasValue)
                        {
                            await otpRepository.SaveAsync(otp);
                        }
                        else
                        {
                            await otpRepository.RemoveAsync(otp);
                            await otpRepository.SaveAsync(otp);
                        }

                        SendOTP otpRequest = new SendOTP();
                        otpRequest.UserId = otp.UserId;
                        otpRequest.PhoneNo = otp.ContactNo;
                        otpRequest.Message = otp.Message;
                        // The response is not read, so once the post returns, the method goes on
                        // to return the record.
                        await _httpService.PostAsync<SendOTP, HttpResponseMessage>("/api/v1/otp-config/sendotp", otpRequest);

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
                    // The refresh is only attempted while still online; offline, control falls to
                    // the rethrow.
                    if (HasConnection())
                    {
                        await _authenticationService.RefreshTokenAsync();
                        // Passing true makes a second 401 on the retry skip this branch and be
                        // rethrown.
                        return await SendOTP(otp, true);
                    }
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }

            // The same instance that was passed in is returned, also when offline or when it was
            // null.
            return otp;
        }

        public bool HasConnection()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
