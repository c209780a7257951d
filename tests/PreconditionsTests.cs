/*
 * Tests the server's startup checks against a temporary SEERoot. Blocking checks return one bool
 * and stop at the first failure, while non-blocking checks add SRServerPrecondition results to a
 * list. Tests that depend on settings call TestSEERoot.Start, which creates the root and asserts
 * that the common blocking preconditions pass, before running the check under test. Failures are
 * read from the Status, Name and Exception of the returned precondition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SEESRServerCommon.Server.Helpers;
using SEESRServerCommon.Server.Licensing;
using SEESRServerCommon.Server.Settings;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient;
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient.Exceptions;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class PreconditionsTests
	{
		/// <summary>
		/// Runs CheckDictationPropertyDefinitions as the only non-blocking step and returns the
		/// list that CheckNonBlockingPreconditions handed to that step, so the caller sees exactly
		/// the results the step added.
		/// </summary>
		private static List<SRServerPrecondition> CheckDictationProperties(params string[] dictPropIDs)
		{
			List<SRServerPrecondition> results = null;
			new PreconditionsHelper().CheckNonBlockingPreconditions(new Action<List<SRServerPrecondition>>[]
			{
				list =>
				{
					results = list;
					new CommonPreconditions().CheckDictationPropertyDefinitions(dictPropIDs, list);
				}
			});
			// Stays null if the step was never called.
			return results;
		}

		[Fact]
		public void CommonPreconditions_PassOnAGoodSEERoot()
		{
			TestSEERoot.Create();
			Assert.True(TestSEERoot.CheckCommonPreconditions());
		}

		[Fact]
		public void CommonPreconditions_FailWithoutTheUserProfile()
		{
			File.Delete(TestSEERoot.ProfilePath(TestSEERoot.Create()));
			Assert.False(TestSEERoot.CheckCommonPreconditions());
		}

		[Fact]
		public void CommonPreconditions_FailWithoutSEERootInTheRegistry()
		{
			TestSEERoot.Create();
			// Removes only the SEERoot value and keeps the key, so the failure comes from the
			// missing value.
			Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zentevik\SpeechExec", true).DeleteValue("SEERoot");
			Assert.False(TestSEERoot.CheckCommonPreconditions());
		}

		[Fact]
		public void BlockingPreconditions_StopAtTheFirstFailure()
		{
			var laterStepRan = false;

			// A null logger is passed; the first step's Failure must end the run before the second
			// lambda can set laterStepRan.
			Assert.False(new PreconditionsHelper().CheckBlockingPreconditions(null, new Func<SRServerPrecondition>[]
			{
				() => new SRServerPrecondition("first", PreconditionStatus.Failure),
				() =>
				{
					laterStepRan = true;
					return new SRServerPrecondition("second", PreconditionStatus.Success);
				}
			}));
			Assert.False(laterStepRan);
		}

		[Fact]
		public void InputFolder_WritableFolderSucceedsAndSetsTheWatchedFolder()
		{
			var folder = Directory.CreateDirectory(TestSEERoot.NewTempFolderPath()).FullName;
			// The level count is stored as the string "2" in the profile XML and is expected back
			// as the integer 2.
			TestSEERoot.Start(("SR_SpeechKit_SRServerQueuedDictationsPath", folder), ("SR_SpeechKit_SRServerWatchedSubfolderLevels", "2"));

			// On success the check is also expected to copy the path and level count into
			// SpeechKitSettings.I.
			var result = new CommonPreconditions().CheckSRServerInputFolderValidity(SettingIDs.SR_SpeechKit_SRServerQueuedDictationsPath);

			Assert.Equal(PreconditionStatus.Success, result.Status);
			Assert.Equal(folder, SpeechKitSettings.I.WatchedFolderPath);
			Assert.Equal(2, (int)SpeechKitSettings.I.WatchedSubfolderLevels);
		}

		[Fact]
		public void InputFolder_MissingFolderFails()
		{
			// NewTempFolderPath only builds a path and creates nothing, so the configured folder
			// does not exist.
			TestSEERoot.Start(("SR_SpeechKit_SRServerQueuedDictationsPath", TestSEERoot.NewTempFolderPath()));

			var result = new CommonPreconditions().CheckSRServerInputFolderValidity(SettingIDs.SR_SpeechKit_SRServerQueuedDictationsPath);

			Assert.Equal(PreconditionStatus.Failure, result.Status);
		}

		/// <summary>
		/// The port is valid in both cases, so the server name alone decides the result; an empty
		/// name fails.
		/// </summary>
		[Theory]
		[InlineData("localhost", PreconditionStatus.Success)]
		[InlineData("", PreconditionStatus.Failure)]
		public void LicenseServerSettings_NeedALicenseServerName(string licenseServerName, PreconditionStatus expected)
		{
			TestSEERoot.Start(("Enterprise_LicenseServerName", licenseServerName), ("Enterprise_LicenseServerPort", "2240"));

			Assert.Equal(expected, new CommonPreconditions().ValidateLicenseServerSettings().Status);
		}

		[Fact]
		public void LicenseRequest_FailsWithTheLicenseServersRefusal()
		{
			TestSEERoot.Start(("Enterprise_LicenseServerName", "localhost"), ("Enterprise_LicenseServerPort", "2240"));
			// Built with a license manager, unlike the next test, where the parameterless
			// CommonPreconditions fails with a fixed message.
			var preconditions = new CommonPreconditions(new SRServiceLicenseManager(LicenseClient.LicenseId.SEEDictationAssistant));

			var result = preconditions.RequestSRServiceLicense();

			Assert.Equal(PreconditionStatus.Failure, result.Status);
			var refusal = Assert.IsType<EnterpriseLicenseValidationException>(result.Exception);
			Assert.Contains("localhost:2240", refusal.Message);
		}

		[Fact]
		public void LicenseRequest_FailsWithoutALicenseManager()
		{
			var result = new CommonPreconditions().RequestSRServiceLicense();

			Assert.Equal(PreconditionStatus.Failure, result.Status);
			Assert.Equal("License server is not defined!", result.Exception.Message);
		}

		[Fact]
		public void DictationProperties_AllDefinedGiveOneSuccess()
		{
			TestSEERoot.Start();

			// The config written by TestSEERoot defines Author and SRStatus, so these differently
			// cased IDs must match regardless of case; when all are found, one Success entry is
			// expected, not one per ID.
			var result = Assert.Single(CheckDictationProperties("author", "SRSTATUS"));

			Assert.Equal(PreconditionStatus.Success, result.Status);
		}

		[Fact]
		public void DictationProperties_MissingOneGivesAFailureNamingIt()
		{
			TestSEERoot.Start();

			// Author matches regardless of case, but SRJobID is not in the config, so the single
			// Failure must name it.
			var result = Assert.Single(CheckDictationProperties("Author", "SRJobID"));

			Assert.Equal(PreconditionStatus.Failure, result.Status);
			Assert.Contains("SRJobID", result.Name);
		}

		[Fact]
		public void DictationProperties_MissingConfigFileGivesOneFailureWithTheException()
		{
			// Start has already run the common preconditions, so deleting the dictation property
			// config afterwards affects only this check.
			File.Delete(Path.Combine(TestSEERoot.Start(), "ServerConfig", "Config", "DictPropConfig.xml"));

			var result = Assert.Single(CheckDictationProperties("Author"));

			Assert.Equal(PreconditionStatus.Failure, result.Status);
			Assert.IsType<FileNotFoundException>(result.Exception);
		}
	}
}
