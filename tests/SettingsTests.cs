/*
 * Checks what UserSettingsController and SREngineSelector read from a profile set up by
 * TestSEERoot.Start: per-author encryption passwords, migration of an old subfolder setting,
 * reloading from disk, and the engine choice.
 */
using System.Xml.Linq;
using SEESRServerCommon.Server.Helpers;
using SEESRServerCommon.Server.Settings;
using SpeechExec.Recognition.Common.Enums;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void GetEncryptionPassword_GivesTheAuthorsOwnPasswordElseTheMasterPassword()
		{
			// Author profiles go in as Base64 of a Profiles XML list; Author2's empty password
			// must make the controller fall back to the master password.
			TestSEERoot.Start(("Encr_MasterPassword", "master-secret"), ("Rules_AuthorProfiles", TestSEERoot.ProfileList(
				new XElement("AuthorProfile", new XAttribute("Name", "Author1"), new XAttribute("Password", "author1-secret")),
				new XElement("AuthorProfile", new XAttribute("Name", "Author2"), new XAttribute("Password", "")))));

			Assert.Equal("author1-secret", UserSettingsController.I.GetEncryptionPassword("Author1"));
			Assert.Equal("master-secret", UserSettingsController.I.GetEncryptionPassword("Author2"));
		}

		[Fact]
		public void Initialize_MigratesTheOldWatchFirstLevelSubfoldersSettings()
		{
			// The old boolean true is expected to become one watched level, while the enterprise
			// queue's explicit value of 3 is kept.
			TestSEERoot.Start(("SR_SpeechKit_SRServerWatchFirstLevelSubfolders", "true"), ("SR_QueueForEnterpriseWatchedSubfolderLevels", "3"));

			Assert.Equal(1, UserSettingsController.I.GetIntItem(SettingIDs.SR_SpeechKit_SRServerWatchedSubfolderLevels).IntValue);
			Assert.Equal(3, UserSettingsController.I.GetIntItem(SettingIDs.SR_QueueForEnterpriseWatchedSubfolderLevels).IntValue);
		}

		[Fact]
		public void ReloadSettings_PicksUpAChangedProfile()
		{
			var seeRoot = TestSEERoot.Start(("Encr_MasterPassword", "old-secret"));
			// Overwrites the profile after Start has loaded it, so old-secret stays in memory
			// until ReloadSettings runs.
			TestSEERoot.WriteSettings(TestSEERoot.ProfilePath(seeRoot), ("Encr_MasterPassword", "new-secret"));

			UserSettingsController.ReloadSettings();

			Assert.Equal("new-secret", UserSettingsController.I.GetStringItem(SettingIDs.Encr_MasterPassword).Value);
		}

		/// <summary>
		/// Only SR_Master_AllowSpeechKit is set; true selects SpeechKit and false selects Nuance.
		/// </summary>
		[Theory]
		[InlineData("true", RecognizerType.SpeechKit)]
		[InlineData("false", RecognizerType.Nuance)]
		public void GetSREngineType_FollowsAllowSpeechKit(string allowSpeechKit, RecognizerType expected)
		{
			TestSEERoot.Start(("SR_Master_AllowSpeechKit", allowSpeechKit));

			Assert.Equal(expected, new SREngineSelector().GetSREngineType());
		}
	}
}
