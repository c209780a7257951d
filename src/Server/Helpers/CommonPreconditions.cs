/*
 * Runs the startup checks an SR server needs before it can work, each returning an
 * SRServerPrecondition that pairs a description with a Success or Failure status and, when one was
 * caught, the exception. GetCommonPreconditionFunctions hands out four checks in an order that
 * matters: the registry check initializes the CommonRegistrySettings that the SEERoot validation
 * reads, and the XML profile check initializes the GroupSettingsManager whose central user config
 * directory the settings-controller step needs. CreateUserSettingsController fills the static
 * Settings.UserSettingsController, which the input-folder and license-server checks then read.
 * Most checks catch their own exceptions, so a failure becomes a result rather than a throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Zentevik.GALNENIA.SpeechExec;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Zentevik.GALNENIA.SpeechExec.Common.Enums;
using Zentevik.GALNENIA.SpeechExec.Common.UserSettings;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;
using Zentevik.GALNENIA.SpeechExec.DictController;
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient;
using Zentevik.GALNENIA.SpeechExec.Shared;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;
using SEESRServerCommon.Server.Licensing;
using System.IO;
using Zentevik.GALNENIA.SpeechExec.Common.GroupSettings;
using Zentevik.GALNENIA.SpeechExec.Common;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems;
using Zentevik.GALNENIA.SpeechExec.Common.IDs;

namespace SEESRServerCommon.Server.Helpers
{
    /// <summary>
    /// The only instance state is the optional license manager; the checks otherwise work through
    /// static settings singletons, so running them changes process-wide state.
    /// </summary>
    public class CommonPreconditions
    {
        /// <summary>
        /// Stays null when the class is built without a manager; RequestSRServiceLicense then
        /// reports Failure instead of calling anything.
        /// </summary>
        private SRServiceLicenseManager _licenseManager = null;

        /// <summary>
        /// Hands out the checks as delegates so a caller can run them in array order and collect
        /// each result; later entries rely on singletons that earlier ones set up, so keep this
        /// order. The input-folder, license and dictation-property checks are not in this array and
        /// are called separately.
        /// </summary>
        public Func<SRServerPrecondition>[] GetCommonPreconditionFunctions()
        {
            return new Func<SRServerPrecondition>[]
            {
                CheckSEERootInRegistry,
                CheckSEERootValidity,
                CheckXmlProfileValidity,
                CreateUserSettingsController
            };
        }

        public CommonPreconditions(SRServiceLicenseManager licenseManager = null)
        {
            Trace.LogEnter("CommonPreconditions", "CommonPreconditions");
          
            _licenseManager = licenseManager;
        }

        public SRServerPrecondition CheckSEERootInRegistry()
        {
            Trace.LogEnter("CommonPreconditions", "CheckSEERootInRegistry");
            const string description = "Check presence and value of SEERoot key in Registry";
           
            // ========== IMPORTANT ==========
            // Unfortunately, SRSRV_CommonSetup (SR_SERVER_>Common) needs Live SEERoot setting from the registry to initialize the App Type correctly.
            // Without the initialization, SRSRV_Comm_Health stuck somewhere inside SRSRV_CommonSetup in the the line:
            // Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.CommonRegistrySettings.initialize(false, WorklistAppType.Common, enWorklistUserRoleEnum.WorklistUserRole_All, true);
            CommonRegistrySettings.initialize(false, WorklistAppType.Common, enWorklistUserRoleEnum.WorklistUserRole_All, true); //SR_Common = SR_SERVER_Common (Registry.cs)
            // ===============================
            var commonSettings = CommonRegistrySettings.CommonInstance;
           
            // Only a null or empty SEERoot gives Failure, with no exception attached; whether the
            // path exists on disk is left to CheckSEERootValidity.
            return string.IsNullOrEmpty(commonSettings.SEERoot) ? 
                new SRServerPrecondition(description, PreconditionStatus.Failure) 
                : new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        public SRServerPrecondition CheckSEERootValidity()
        {
            Trace.LogEnter("CommonPreconditions", "CheckSEERootValidity");
            const string description = "Check validity and integrity of SEERoot";
            string sSEERootPath = CommonRegistrySettings.CommonInstance.SEERoot;
            try
            {
                // Any exception from validating the directory becomes a Failure carrying that
                // exception; returning normally means Success.
                SEERootDirHelper.ValidateSEERootDirectoryElement(
                    sSEERootPath, 
                    default(SEERootDirElementEnum), 
                    15);
            }
            catch (Exception ex)
            {
                return new SRServerPrecondition(description, PreconditionStatus.Failure, ex);
            }
            
            return new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        public SRServerPrecondition CheckXmlProfileValidity()
        {
            Trace.LogEnter("CommonPreconditions", "CheckXmlProfileValidity");
            // Not const because it is replaced once the user name and file path are known, so a
            // later failure reports the specific file.
            string description = "Locating XML profile with proper XML filename";
            
            try
            {
                string sUserName = GetWindowsUserName();
                // App type, group settings and environment are set up in this order; the
                // environment call reads four paths from GroupSettingsManager.I, so it must follow
                // Initialize.
                AppType.I.SetAppTypeAndRoleForCommon(WorklistAppType.Common, false, true);
                GroupSettingsManager.Initialize();
                SpeechExecEnvironment.initialize(GroupSettingsManager.I.SystemDefaultSettingsFile, 
                    GroupSettingsManager.I.DictPropConfigFile, 
                    GroupSettingsManager.I.SupportedAudioFormatsFile, 
                    GroupSettingsManager.I.CentralUserConfigDirectoryPath, 
                    sUserName);

                // The profile is the user name plus .xml in the central user config directory,
                // e.g. user srsvc gives that directory joined with srsvc.xml.
                string sUserXmlFileSpec = GetUserXmlProfileFileFullSpec(sUserName);

                description = $"Locating XML profile: {sUserName} with proper XML filename: {sUserXmlFileSpec}";
                // A missing file is reported as a Failure wrapping a FileNotFoundException built
                // here, so callers see the same shape as a thrown error.
                if (!CheckUserXmlFileExists(sUserXmlFileSpec))
                {
                    var fnfe = new FileNotFoundException(description, sUserXmlFileSpec);
                    return new SRServerPrecondition(description, PreconditionStatus.Failure, fnfe);
                }
            }
            catch (Exception ex)
            {
                // If setup throws before the file path is known, the failure keeps the generic
                // description.
                return new SRServerPrecondition(description, PreconditionStatus.Failure, ex);
            }
            
            return new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        private bool CheckUserXmlFileExists(string userXmlProfileFileFullSpec)
        {
            return DirectoryHelper.CommonFastFileExists(userXmlProfileFileFullSpec, FileExistsCheckMethod.NetFramework);
        }

        public SRServerPrecondition CreateUserSettingsController()
        {
            Trace.LogEnter("CommonPreconditions", "CreateUserSettingsController");
            const string description = "Opening XML profile";
            
            // The user name is resolved outside the try, so a failure to read the identity
            // propagates to the caller instead of becoming a Failure result.
            string sUserName = GetWindowsUserName();
            try
            {
                string sUserXmlFileSpec = GetUserXmlProfileFileFullSpec(sUserName);

                // Builds a fresh UserSettings for all roles, loads it from the same per-user file
                // CheckXmlProfileValidity located, and installs it as the process-wide controller;
                // this replaces UserSettingsController.I and reruns its setting migration.
                var userSettings = new UserSettings(true, enWorklistUserRoleEnum.WorklistUserRole_All, false, false, null);
                userSettings.initFromFile(sUserXmlFileSpec);

                Settings.UserSettingsController.Initialize(userSettings);
            }
            catch (Exception ex)
            {
                return new SRServerPrecondition(description, PreconditionStatus.Failure, ex);
            }

            return new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        private static string GetUserXmlProfileFileFullSpec(string userName)
        {
            // Uses GroupSettingsManager.I, which CheckXmlProfileValidity initializes, so in the
            // common order this runs only after that step.
            return Path.Combine(GroupSettingsManager.I.CentralUserConfigDirectoryPath, userName + ".xml");
        }

        public static string GetWindowsUserName()
        {
            Trace.LogEnter("CommonPreconditions", "GetWindowsUserName");
            using (WindowsIdentity ident = WindowsIdentity.GetCurrent())
            {
                // Strips the domain part up to the first backslash: "BUILD\srsvc" gives "srsvc"; a
                // name without a backslash is returned unchanged. The result names the per-user
                // XML profile.
                return ident.Name.Contains('\\') ? 
                    ident.Name.Substring(ident.Name.IndexOf('\\') + 1) : 
                    ident.Name;
            }
        }

        /// <summary>
        /// Needs UserSettingsController initialized, because the folder path is read before the
        /// try; a null controller or a missing setting item throws to the caller rather than
        /// producing a Failure.
        /// </summary>
        public SRServerPrecondition CheckSRServerInputFolderValidity(SettingID inputFolderSettingID)
        {
            Trace.LogEnter("CommonPreconditions", "CheckSRServerInputFolderValidity");
           
            var sUserName = GetWindowsUserName();
            var sUserXmlFile = sUserName + ".xml";
            var sGroupXmlFile = Path.GetFileName(GroupSettingsManager.I.SystemDefaultSettingsFile);
            // Leading and trailing whitespace is trimmed; a null value stays null and is passed to
            // the validator as is.
            var directoryPath = Settings.UserSettingsController.I.GetStringItem(inputFolderSettingID).Value?.Trim();

            var check = $"Check if the SR Server ({inputFolderSettingID?.ID}) input folder (full path: {directoryPath}) is specified in the XML profile and writable by the service. User xml: { sUserXmlFile}, Group xml: { sGroupXmlFile}";
           
            var bRet = false;
            try
            {
                bRet = InputFolderValidator.CheckInputFolderValidity(directoryPath);
                // Only for the queued-dictations setting, and only after the folder validated, the
                // path and watched subfolder depth are copied into the SpeechKitSettings
                // singleton.
                if (inputFolderSettingID == SettingIDs.SR_SpeechKit_SRServerQueuedDictationsPath && bRet)
                {
                    Settings.SpeechKitSettings.I.WatchedFolderPath = directoryPath;
                    try
                    {
                        Settings.SpeechKitSettings.I.WatchedSubfolderLevels =
                            (FileSystemWatcherSubfolderHierarchyLevelsEnum)Settings.UserSettingsController
                                .I.GetIntItem(SettingIDs.SR_SpeechKit_SRServerWatchedSubfolderLevels).IntValue;
                        Trace.LogC($"Input folder settings - WatchedFolderPath: {Settings.SpeechKitSettings.I?.WatchedFolderPath}, " +
                                   $"WatchedSubfolderLevels: {Settings.SpeechKitSettings.I?.WatchedSubfolderLevels.ToString()}", "CheckSRServerInputFolderValidity");
                    }
                    catch (Exception)
                    {
                        // Logs which setting failed and rethrows, so the outer catch turns it into
                        // a Failure for the whole folder check even though the folder itself was
                        // valid.
                        Trace.LogErrorC($"Failed to get setting value for {nameof(SettingIDs.SR_SpeechKit_SRServerWatchedSubfolderLevels)}", null, "CheckSRServerInputFolderValidity");
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
              return new SRServerPrecondition(check, PreconditionStatus.Failure, e);
            }

            // Without an exception, the validator's boolean alone decides the status.
            return new SRServerPrecondition(check, bRet ? PreconditionStatus.Success : PreconditionStatus.Failure);
        }

        public SRServerPrecondition ValidateLicenseServerSettings()
        {
            Trace.LogEnter("CommonPreconditions", "ValidateLicenseServerSettings");
            const string description = "Reading typist-role license server settings from XML profile";
            var licenseServerName = Settings.UserSettingsController.I.GetStringItem(SettingIDs.Enterprise_LicenseServerName).Value;
            var licenseServerPort = Settings.UserSettingsController.I.GetIntItem(SettingIDs.Enterprise_LicenseServerPort).IntValue;
            // Failure only when the server name is null or empty, with no exception attached; a
            // missing settings controller throws out of this method instead.
            if (string.IsNullOrEmpty(licenseServerName))
            {
                return new SRServerPrecondition(description, PreconditionStatus.Failure);
            }
            return new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        public SRServerPrecondition RequestSRServiceLicense()
        {
            Trace.LogEnter("CommonPreconditions", "RequestSRServiceLicense");
            // Built with ?. so the text forms even when no manager was supplied, in which case the
            // ID part is empty.
            var description = $"Requesting an SRService type license ({_licenseManager?.LicenseIDToRequest}) from the specified license server";
            try
            {
                // A missing manager is turned into an exception so it travels the same Failure
                // path as a license-server error.
                if (_licenseManager == null)
                {
                    throw new InvalidOperationException("License server is not defined!");
                }
                _licenseManager.RequestLicense();
            }
            catch (Exception ex)
            {
                return new SRServerPrecondition(description, PreconditionStatus.Failure, ex);
            }

            return new SRServerPrecondition(description, PreconditionStatus.Success);
        }

        /// <summary>
        /// Static helper that appends one result to a list the caller owns; the list must not be
        /// null.
        /// </summary>
        public static void AddStep(List<SRServerPrecondition> list, string name, PreconditionStatus status, Exception ex = null)
        {
            Trace.LogEnter("CommonPreconditions","AddStep","name: {0}, status: {1}", name, status);
            list.Add(new SRServerPrecondition(name, status, ex));
        }

        /// <summary>
        /// Some precondition is always worth the effort: SEE 18.1 Infinity! 
        /// 
        /// check of important Dictation Properties in dictpropconfig.xml.
        /// 
        /// Dictation Property: 
        ///     A descriptor for information which can be written into a dictation.
        ///     see also c:\Users\Public\Documents\Zentevik Speech\SpeechExec Pro Enterprise\ServerConfig\Config\DictPropConfig.xml
        /// </summary>
        /// <param name="dictPropIDs">a list of defined Dictation Property Names</param>
        /// <param name="prereqs"></param>
        public void CheckDictationPropertyDefinitions(string [] dictPropIDs, List<SRServerPrecondition> prereqs)
        {
            Trace.LogEnter("CommonPreconditions", "CheckDictationPropertyDefinitions");

            var description = $"Check if the SRServer-specific dictation property definitions exist in the DictPropConfig.xml";
            try
            {
                // check if this definition also exist...
                var dictPropControl = new DictationPropertyControl();

                // Load Dictation Properties Definition from Config File
                dictPropControl.Initialize(GroupSettingsManager.I.DictPropConfigFile);

                // Get Dictation Properties
                IDictationPropertyConfiguration dictPropConfig = null;
                dictPropControl.GetDictationPropertyConfiguration(ref dictPropConfig);

                // Get the Infos for ALL properties
                IDictationPropertyInformation[] dictPropInfos = null;
                dictPropConfig.GetDictationPropertyInformationForAll(ref dictPropInfos);

                // Each ID is checked on its own so every missing property adds its own Failure
                // entry; the summary Success entry is added only when all are present, and no
                // summary entry otherwise. Example: IDs A and B with B missing add one Failure
                // naming B and nothing else; an empty ID array adds Success.
                var toCheck = new List<bool>();
                // ======== CHECK ===========
                foreach (var dictPropID in dictPropIDs)
                {
                    toCheck.Add(IsDictPropExist(dictPropID, dictPropInfos, prereqs));
                }
                

                if (toCheck.All((e) => e))
                {
                    AddStep(prereqs, description, PreconditionStatus.Success);
                }
            }
            catch (Exception ex)
            {
                // Errors loading the config file or reading the property list add one Failure with
                // the exception; per-ID entries already added stay in the list.
                AddStep(prereqs, description, PreconditionStatus.Failure, ex);
            }
        }

        /// <summary>
        /// Reports whether any loaded property matches the given identifier, and on a miss also
        /// records a Failure naming that ID in prereqs as a side effect.
        /// </summary>
        private bool IsDictPropExist(string dictPropID, IDictationPropertyInformation[] dictPropInfos, List<SRServerPrecondition> prereqs)
        {
            if (!dictPropInfos.Any(x => x.PropertyIdentifier.compare(dictPropID, true)))
            {
                var errormessage = "Check if " + dictPropID + " dictation property exist in the DictPropConfig.xml";

                // in any case we want the tray, so should be a distinct preconditions line
                AddStep(prereqs, errormessage, PreconditionStatus.Failure);

                return false;
            }
            return true;
        }
    }
}
