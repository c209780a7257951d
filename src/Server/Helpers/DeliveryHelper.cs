/*
 * Builds SmtpProfile connection settings from the e-mail profile named SRServer_SMTP and uses them
 * to test the connection or to send a plain-text message. A profile keeps its SMTP values as an
 * XML string in SpecialSettingString. ReadProfileSettings turns that string into an id-to-value
 * dictionary, and LoadProfile copies fixed keys from it into a new SmtpProfile. LoadSmtpProfile
 * reloads user settings first and returns null rather than throwing, while TestConnection and
 * SendMail let every failure reach the caller.
 */
using EASendMail;
using Zentevik.GALNENIA.SpeechExec;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using SEESRServerCommon.Server.Settings;
using SpExec.Common.Profiles.Delivery;
using SpExec.Core.Email.Profiles;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace SEESRServerCommon.Server.Helpers
{
	public class DeliveryHelper
	{
		#region Constants
		public const string SRServerSMTPProfileName = "SRServer_SMTP";
		/// <summary>
		/// Passed to the SmtpMail constructor for every message that SendMail builds.
		/// </summary>
		public const string LicenseKey = "YOUR_EASENDMAIL_LICENSE_KEY";
		#endregion

		#region Static
		#endregion

		#region Public functions

		public void TestConnection(EMailProfileBase profile)
		{
			// There is no try/catch here, so malformed settings XML or a missing key raised by
			// LoadProfile reaches the caller in the same way as a connection failure.
			SmtpProfile smtpProfile = LoadProfile(profile);

			//Below call will end up throwing an exception if any.
			smtpProfile.ConnectAndSend(null);
		}

		public SmtpProfile LoadSmtpProfile()
		{
			try
			{
				// Called before the collection is read, so the lookups below work on the reloaded
				// settings.
				UserSettingsController.ReloadSettings();
				var profileColl = UserSettingsController.I.GetProfileColl(SettingIDs.WL_EMailProfiles);
				if (profileColl == null)
				{
					Trace.LogUsage(SettingIDs.WL_EMailProfiles.ID + " setting is not configured.");
					return null;
				}

				// The as cast yields null when the entry is not of that type, and the next check
				// then reports it as not configured.
				var profile = profileColl[SRServerSMTPProfileName] as SMTPProfile;
				if (profile == null)
				{
					Trace.LogUsage(SRServerSMTPProfileName + " email profile is not configured.");
					return null;
				}

				return LoadProfile(profile);
			}
			catch (Exception ex)
			{
				// Any failure, including XML or missing-key errors from LoadProfile, is logged
				// here and the method falls through to return null.
				Trace.LogError(ex);
			}

			return null;
		}

		public void SendMail(string nameOfSender, string to, string subject, string textBody)
		{
			var profileColl = UserSettingsController.I.GetProfileColl(SettingIDs.WL_EMailProfiles);
			// When the setting is not configured or no profile has this name, nothing is sent and
			// no error is raised.
			if (profileColl != null && profileColl.Exists(SRServerSMTPProfileName))
			{
				var profile = profileColl[SRServerSMTPProfileName] as EMailProfileBase;

				var smtpProfile = LoadProfile(profile);
				var m = new SmtpMail(LicenseKey);

				// The display name comes from the caller and the address comes from the profile's
				// SenderAddress setting.
				m.From = new MailAddress(nameOfSender, smtpProfile.SenderAddress);
				m.To = to;
				m.Subject = subject;
				m.TextBody = textBody;

				smtpProfile.ConnectAndSend(m);
			}
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Expects /NewDataSet/tblPOPSMTPSettings rows, each with colPOPSMTPSettingId and
		/// colPOPSMTPSettingValue children; if a child is missing, "" is used for that id or value.
		/// </summary>
		private Dictionary<string, string> ReadProfileSettings(string settingsXml)
		{
			var result = new Dictionary<string, string>();

			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(settingsXml);
			var nav = xmlDoc.CreateNavigator();

			XPathNodeIterator iterRows = nav.Select("/NewDataSet/tblPOPSMTPSettings");

			while (iterRows.MoveNext())
			{
				string settingId = "";

				XPathNodeIterator iterFieldValue = iterRows.Current.Select("colPOPSMTPSettingId");
				if (iterFieldValue.MoveNext())
				{
					settingId = iterFieldValue.Current.Value;
				}

				string settingValue = "";

				iterFieldValue = iterRows.Current.Select("colPOPSMTPSettingValue");
				if (iterFieldValue.MoveNext())
				{
					settingValue = iterFieldValue.Current.Value;
				}

				// Add throws on a repeated id, and that includes two rows that both lack an id and
				// so both use "".
				result.Add(settingId, settingValue);
			}
			return result;
		}

		public SmtpProfile LoadProfile(EMailProfileBase profile)
		{
			var settings = ReadProfileSettings(profile.SpecialSettingString);

			var p = new SmtpProfile();
			// Each indexer lookup throws KeyNotFoundException if that setting id was not in the
			// XML.
			p.Server = settings["SMTPServer"];

			ushort port = 0;
			// A failed parse leaves 0: "587" gives port 587, but "abc" or "70000" (above the
			// ushort maximum of 65535) gives 0.
			ushort.TryParse(settings["SMTPPortNumber"], out port);

			p.PortNumber = port;

			bool useAuth = false;
			bool.TryParse(settings["UseSMTPAuthentication"], out useAuth);
			p.UseAuthentication = useAuth;
			p.User = settings["SMTPUser"];
			p.Password = settings["SMTPPassword"];
			p.SenderAddress = settings["SenderAddress"];

			int secureAuth = 0;
			int.TryParse(settings["SMTPSecureAuthentication"], out secureAuth);
			// The parsed integer is cast straight to SmtpSecureAuthenticationType, so a value that
			// cannot be parsed becomes enum value 0.
			p.SecureAuthentication = (SmtpSecureAuthenticationType)secureAuth;

			return p;
		}

		#endregion

		#region Events
		#endregion


	}
}
