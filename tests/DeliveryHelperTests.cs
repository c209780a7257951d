/*
 * Exercises DeliveryHelper against settings that TestSEERoot.Start writes: each test stores a
 * WL_EMailProfiles entry holding one SMTPProfile, whose SpecialSettingString carries server, port,
 * credentials and sender as tblPOPSMTPSettings rows, and then loads, tests or sends through it.
 * The connection tests use a loopback TcpListener on a port the system picks. One answers a single
 * SMTP session on a background task and records the lines it gets; the other stops the listener
 * first, so the connection has nothing to reach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using SEESRServerCommon.Server.Helpers;
using SEESRServerCommon.Server.Settings;
using SpExec.Common.Profiles.Delivery;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class DeliveryHelperTests
	{
		private static (string ID, string Value) EMailProfiles(string profileName, string server, string port)
		{
			// Authentication is always on, with user "srserver" and password "smtp-secret", which
			// the session test decodes and compares. The port is a string so that a value that is
			// no number, such as "abc", can be stored.
			var smtpSettings = new XElement("NewDataSet", new[]
			{
				("SMTPServer", server), ("SMTPPortNumber", port), ("UseSMTPAuthentication", "true"), ("SMTPUser", "srserver"),
				("SMTPPassword", "smtp-secret"), ("SenderAddress", "srserver@localhost"), ("SMTPSecureAuthentication", "0")
			}.Select(s => new XElement("tblPOPSMTPSettings", new XElement("colPOPSMTPSettingId", s.Item1), new XElement("colPOPSMTPSettingValue", s.Item2))));
			return ("WL_EMailProfiles", TestSEERoot.ProfileList(new XElement("SMTPProfile",
				new XAttribute("Name", profileName), new XAttribute("SpecialSettingString", smtpSettings.ToString()))));
		}

		private static EMailProfileBase SRServerSmtpProfile()
		{
			// Gives null when no profile has that name or when it is not an EMailProfileBase.
			return UserSettingsController.I.GetProfileColl(SettingIDs.WL_EMailProfiles)[DeliveryHelper.SRServerSMTPProfileName] as EMailProfileBase;
		}

		/// <summary>
		/// Answers one SMTP session with the replies of a server that accepts it, and gives the lines it received.
		/// </summary>
		private static Task<List<string>> ServeOneSmtpSession(TcpListener listener)
		{
			return Task.Run(() =>
			{
				var received = new List<string>();
				using (var client = listener.AcceptTcpClient())
				using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
				using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
				{
					// SMTP lets the server speak first, so the greeting goes out before any line
					// is read.
					writer.WriteLine("220 test SMTP ready");
					foreach (var reply in new[] { "250-test\r\n250 AUTH LOGIN", "334 VXNlcm5hbWU6", "334 UGFzc3dvcmQ6", "235 Authenticated", "221 Bye" })
					{
						received.Add(reader.ReadLine());
						writer.WriteLine(reply);
					}
				}
				return received;
			});
		}

		private static string FromBase64(string text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(text));
		}

		[Fact]
		public void LoadSmtpProfile_ReadsTheSRServerSmtpProfile()
		{
			TestSEERoot.Start(EMailProfiles("SRServer_SMTP", "localhost", "587"));

			var smtpProfile = new DeliveryHelper().LoadSmtpProfile();

			Assert.Equal("localhost", smtpProfile.Server);
			// The stored port "587" arrives as the number 587.
			Assert.Equal(587, smtpProfile.PortNumber);
			Assert.Equal("srserver", smtpProfile.User);
			Assert.Equal("srserver@localhost", smtpProfile.SenderAddress);
			Assert.True(smtpProfile.UseAuthentication);
		}

		[Fact]
		public void LoadSmtpProfile_IsNullWithoutTheSRServerSmtpProfile()
		{
			TestSEERoot.Start();
			Assert.Null(new DeliveryHelper().LoadSmtpProfile());

			// A profile list that lacks the SRServer_SMTP name gives null as well.
			TestSEERoot.Start(EMailProfiles("Other_SMTP", "localhost", "587"));
			Assert.Null(new DeliveryHelper().LoadSmtpProfile());
		}

		[Fact]
		public void LoadSmtpProfile_PortThatIsNoNumberGivesZero()
		{
			TestSEERoot.Start(EMailProfiles("SRServer_SMTP", "localhost", "abc"));

			// A port of "abc" gives 0 instead of an exception.
			Assert.Equal(0, new DeliveryHelper().LoadSmtpProfile().PortNumber);
		}

		[Fact]
		public async Task TestConnection_SpeaksSmtpWithTheProfilesServer()
		{
			// Port 0 lets the system choose a free port, which is read from LocalEndpoint once the
			// listener has started.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
				TestSEERoot.Start(EMailProfiles("SRServer_SMTP", "127.0.0.1", port));
				// Started before TestConnection, because TestConnection waits for the greeting and
				// would block if nothing were serving.
				var session = ServeOneSmtpSession(listener);

				new DeliveryHelper().TestConnection(SRServerSmtpProfile());

				var received = await session;
				Assert.StartsWith("EHLO ", received[0]);
				Assert.Equal("AUTH LOGIN", received[1]);
				// The user and password travel base64-encoded, so they are decoded before they are
				// compared.
				Assert.Equal("srserver", FromBase64(received[2]));
				Assert.Equal("smtp-secret", FromBase64(received[3]));
				Assert.Equal("QUIT", received[4]);
			}
			finally
			{
				// Stopping in finally releases the port even when an assertion fails.
				listener.Stop();
			}
		}

		[Fact]
		public void TestConnection_ThrowsWhereNothingListens()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
			// Once stopped, nothing listens on the port, so the connect fails with a
			// SocketException.
			listener.Stop();
			TestSEERoot.Start(EMailProfiles("SRServer_SMTP", "127.0.0.1", port));

			Assert.Throws<SocketException>(() => new DeliveryHelper().TestConnection(SRServerSmtpProfile()));
		}

		[Fact]
		public void SendMail_IsRefusedByTheMailLibrarysLicenceCheck()
		{
			TestSEERoot.Start(EMailProfiles("SRServer_SMTP", "localhost", "587"));

			var refusal = Assert.Throws<InvalidOperationException>(() => new DeliveryHelper().SendMail("SR Server", "typist@localhost", "Recognized", "Text"));

			// The refusal names the licence code that DeliveryHelper passes to SmtpMail.
			Assert.Contains(DeliveryHelper.LicenseKey, refusal.Message);
		}
	}
}
