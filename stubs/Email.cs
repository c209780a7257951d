/*
 * Stand-in for the product's e-mail assembly (SpExec.Core.Email.Profiles), which can't be had.
 * ConnectAndSend(null) tests the connection for real, in plain SMTP: 220 greeting, EHLO, AUTH LOGIN
 * when UseAuthentication, QUIT; any other reply throws with the server's text. A message is refused
 * by the EASendMail stand-in's licence check before any connection is made.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using EASendMail;

namespace SpExec.Core.Email.Profiles
{
	/// <summary>
	/// The stand-in speaks plain SMTP only; the value is kept as the profile gives it.
	/// </summary>
	public enum SmtpSecureAuthenticationType
	{
	}

	public class SmtpProfile
	{
		public string Server { get; set; }
		public ushort PortNumber { get; set; }
		public bool UseAuthentication { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
		public string SenderAddress { get; set; }
		public SmtpSecureAuthenticationType SecureAuthentication { get; set; }

		public void ConnectAndSend(SmtpMail mail)
		{
			if (mail != null)
			{
				mail.CheckLicense();
			}

			using (var client = new TcpClient(Server, PortNumber))
			using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
			{
				ExpectReply(reader, "220");
				SendCommand(writer, reader, "EHLO " + Dns.GetHostName(), "250");
				if (UseAuthentication)
				{
					SendCommand(writer, reader, "AUTH LOGIN", "334");
					SendCommand(writer, reader, Convert.ToBase64String(Encoding.UTF8.GetBytes(User ?? "")), "334");
					SendCommand(writer, reader, Convert.ToBase64String(Encoding.UTF8.GetBytes(Password ?? "")), "235");
				}
				SendCommand(writer, reader, "QUIT", "221");
			}
		}

		private static void SendCommand(StreamWriter writer, StreamReader reader, string command, string expectedCode)
		{
			writer.WriteLine(command);
			ExpectReply(reader, expectedCode);
		}

		private static void ExpectReply(StreamReader reader, string expectedCode)
		{
			var reply = new StringBuilder();
			string line;
			do
			{
				line = reader.ReadLine() ?? throw new SmtpException("The SMTP server closed the connection. " + reply);
				reply.AppendLine(line);
			}
			while (line.Length > 3 && line[3] == '-');

			if (!line.StartsWith(expectedCode))
			{
				throw new SmtpException("The SMTP server replied: " + reply.ToString().Trim());
			}
		}
	}
}
