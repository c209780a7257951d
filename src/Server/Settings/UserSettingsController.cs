using System;
using System.IO;
using SpExec.Common.Profiles;
using Zentevik.GALNENIA.SpeechExec;
using Zentevik.GALNENIA.SpeechExec.Common.IDs;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.Enterprise;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.SettingItems;
using Zentevik.GALNENIA.SpeechExec.Common.UserSettings;
using Zentevik.GALNENIA.SpeechExec.Common.GroupSettings;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Zentevik.GALNENIA.SpeechExec.Shared;

namespace SEESRServerCommon.Server.Settings
{
    public class UserSettingsController
    {
        static private UserSettingsController _instance = null;
        /// <summary>
        /// Static and shared by all callers; replaced wholesale by Initialize or ReloadSettings.
        /// </summary>
        static private UserSettings _settings;

        private UserSettingsController()
        {
        }

        public static UserSettingsController I
        {
            get
            {
                // Null until Initialize is called; ReloadSettings does not create it.
                return _instance;
            }
        }

        public static void ReloadSettings()
        {
            String sUserName = Helpers.CommonPreconditions.GetWindowsUserName();
            _settings = new UserSettings(true, enWorklistUserRoleEnum.WorklistUserRole_All, false, false, null);
            // Same per-user file CommonPreconditions builds: the user name plus .xml in the
            // central user config directory.
            _settings.initFromFile(Path.Combine(GroupSettingsManager.I.CentralUserConfigDirectoryPath, sUserName + ".xml"));

            MigrateWatchedSubfolderLevelsSettings();
        }

        public static void Initialize(UserSettings settings)
        {
            _instance = new UserSettingsController();

            _settings = settings;

            MigrateWatchedSubfolderLevelsSettings();
        }

        private SettingItemBase GetItemBase(SettingID settID)
        {
            Trace.LogEnter("UserSettingsController", "GetItemBase", "{0}", settID != null ? settID.ID : "settID == NULL");

            return _settings.getItem(settID);
        }

        /// <summary>
        /// Each typed getter uses as, so an item of another type yields null rather than an
        /// exception, and callers reading .Value must expect that.
        /// </summary>
        public BoolSettingItem GetBoolItem(SettingID settID)
        {
            return GetItemBase(settID) as BoolSettingItem;
        }

        public IntSettingItem GetIntItem(SettingID settID)
        {
            return GetItemBase(settID) as IntSettingItem;
        }

        public FloatSettingItem GetFloatItem(SettingID settID)
        {
            return GetItemBase(settID) as FloatSettingItem;
        }

        public StringSettingItem GetStringItem(SettingID settID)
        {
            return GetItemBase(settID) as StringSettingItem;
        }

        public AudioSettingItem GetAudioItem(SettingID settID)
        {
            return GetItemBase(settID) as AudioSettingItem;
        }

        public ProfileCollection GetProfileColl(SettingID settID)
        {
            Trace.LogEnter("UserSettingsController", "GetProfileColl");
            StringSettingItem item = GetStringItem(settID);

            // An absent or empty value means no collection; otherwise the string is decoded from
            // base64 into profiles.
            if (item == null || item.Value == "")
            {
                return null;
            }

            return XMLProfileListHelper.fromBase64(item.Value);
        }

        public ProfileCollection GetAllAuthorProfiles()
        {
            Trace.LogEnter("UserSettingsController", "GetAllAuthorProfiles");
            return GetProfileColl(SettingIDs.Rules_AuthorProfiles);
        }

        public AuthorProfile GetAuthorProfile(string sAuthorName)
        {
            Trace.LogEnter("UserSettingsController", "GetAuthorProfile", "{0}", sAuthorName);

            // A null or empty name returns null without loading the profile list.
            if (sAuthorName == null || sAuthorName == "")
            {
                return null;
            }

            ProfileCollection authorProfileColl = GetAllAuthorProfiles();

            if (authorProfileColl != null && authorProfileColl.Exists(sAuthorName))
            {
                return authorProfileColl[sAuthorName] as AuthorProfile;
            }

            return null;
        }

        public string GetEncryptionPassword(string author)
        {
            Trace.LogEnter("UserSettingsController", "GetEncryptionPassword");
            AuthorProfile authorProfile = GetAuthorProfile(author);
            // No matching author, or an author with an empty password, falls back to the master
            // password setting.
            if (authorProfile == null || string.IsNullOrEmpty(authorProfile.Password))
            {
                return GetStringItem(SettingIDs.Encr_MasterPassword).Value;
            }

            return authorProfile.Password;
        }

        private static void MigrateWatchedSubfolderLevelsSettings()
        {
            Trace.LogEnter("UserSettingsController", "MigrateWatchedSubfolderLevelsSettings");
            MigrateWatchFirstLevelSubfoldersSettings(SettingIDs.SR_QueueForEnterpriseWatchFirstLevelSubfolders, SettingIDs.SR_QueueForEnterpriseWatchedSubfolderLevels);
            MigrateWatchFirstLevelSubfoldersSettings(SettingIDs.SR_SpeechKit_SRServerWatchFirstLevelSubfolders, SettingIDs.SR_SpeechKit_SRServerWatchedSubfolderLevels);
        }

        private static void MigrateWatchFirstLevelSubfoldersSettings(SettingID oldSetting, SettingID newSetting)
        {
            Trace.LogEnter("UserSettingsController", "MigrateWatchFirstLevelSubfoldersSettings");
            try
            {
                IntSettingItem newSettingItem = _settings.getItem(newSetting) as IntSettingItem;
                // -1 marks the newer setting as not yet set; it is then derived from the old
                // boolean, true giving 1 and false giving 0, and saved back. Any other value is
                // left alone, so the migration takes effect once.
                if (newSettingItem.IntValue == -1)
                {
                    BoolSettingItem oldSettingItem = _settings.getItem(oldSetting) as BoolSettingItem;
                    newSettingItem.IntValue = oldSettingItem.BoolValue ? 1 : 0;
                    _settings.setItem(newSettingItem);
                }
            }
            catch (Exception ex)
            {
                // On any failure, such as either item being missing, the newer setting is written
                // as 0 in its inner string form.
                Trace.LogError(ex);
                _settings?.setItem(newSetting, NumberHelper.intToInnerString(0));
            }
        }
    }
}
