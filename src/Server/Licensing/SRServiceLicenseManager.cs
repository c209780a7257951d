/*
 * Obtains and holds one license from the license server configured in the user settings, reusing a
 * single client across calls. RequestLicense creates the client lazily on first use and drops it
 * again if that first request fails, so the next call starts fresh. On later calls it re-requests
 * through the same client and, when the server reports the license as deleted, replaces the client
 * and requests once more. User settings must be initialized before the first request, because the
 * client reads server name and port from UserSettingsController.
 */
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient;
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient.Exceptions;
using SEESRServerCommon.Server.Settings;
using System;
using System.Linq;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;


namespace SEESRServerCommon.Server.Licensing
{
    public class SRServiceLicenseManager
    {
        private const string SRServiceCachedLicenseRegKey = "SEESRService";
        private const string SRServiceForSpeechKitCachedLicenseRegKey = "SEESRServiceForSpeechKit";

        private LicenseClient _licenseClient;

        private string _licenseCachedName;

        internal LicenseClient.LicenseId LicenseIDToRequest { get; private set; }

        public SRServiceLicenseManager(LicenseClient.LicenseId licenseID)
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("SRServiceLicenseManager", "SRServiceLicenseManager");

            LicenseIDToRequest = licenseID;
            // The dictation-assistant ID gets its own cache name so its cached license is kept
            // apart; every other ID shares the service cache name.
            _licenseCachedName = (licenseID == LicenseClient.LicenseId.SEEDictationAssistant) ?
                SRServiceForSpeechKitCachedLicenseRegKey : SRServiceCachedLicenseRegKey;
        }

        public void RequestLicense()
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("SRServiceLicenseManager", "RequestLicense");

            if (_licenseClient == null)
            {
                _licenseClient = CreateNewLicenseClient();

                try
                {
                    _licenseClient.RequestLicense();
                }
                catch
                {
                    // Cleared so a failed first attempt leaves no half-set-up client and the next
                    // call takes the create path again.
                    _licenseClient = null;
                    throw;
                }
            }
            else
            {
                try
                {
                    _licenseClient.RequestLicense();
                }
                catch (EnterpriseLicenseValidationException ex)
                {
                    // in case the license server returned an invalidation with this error message, we assume the license has expired,
                    // most probably because timed out before, so try to request a new license
                    if (ex.Message.Contains(EnterpriseLicenseValidationException.DEFAULT_VALIDATION_ERROR_LICENSE_DELETED_ON_SERVER))
                    {
                        try
                        {
                            // Errors from tearing down the old client are ignored so a replacement
                            // can still be created.
                            _licenseClient.DeInitialize();
                        }
                        catch
                        {
                        }
                        _licenseClient = null;
                        _licenseClient = CreateNewLicenseClient();
                        // This retry is not wrapped, so a failure here propagates to the caller
                        // while the new client stays assigned.
                        _licenseClient.RequestLicense();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        private LicenseClient CreateNewLicenseClient()
        {
            // Server name and port are read when the client is built, so a changed profile takes
            // effect only when a new client is created.
            return new LicenseClient(
                    UserSettingsController.I.GetStringItem(SettingIDs.Enterprise_LicenseServerName).Value,
                    UserSettingsController.I.GetIntItem(SettingIDs.Enterprise_LicenseServerPort).IntValue,
                    (uint)LicenseIDToRequest, 20, null, _licenseCachedName);
        }

        public void FreeLicense()
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("SRServiceLicenseManager", "FreeLicense");
            // Does nothing before a client exists; the client reference is kept after freeing.
            if (_licenseClient != null)
            {
                _licenseClient.FreeLicense();
            }
        }
    }
}
