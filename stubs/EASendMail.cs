/*
 * Stand-in for EASendMail, a commercial mail library that NuGet doesn't serve here: the two types
 * that DeliveryHelper builds a message with. Its licence check accepts no licence code, so a
 * message is never sent.
 */
using System;

namespace EASendMail
{
	public class MailAddress
	{
		public MailAddress(string name, string address)
		{
			Name = name;
			Address = address;
		}

		public string Name { get; private set; }
		public string Address { get; private set; }
	}

	public class SmtpMail
	{
		private readonly string m_licenseCode;

		public SmtpMail(string licenseCode)
		{
			m_licenseCode = licenseCode;
		}

		public MailAddress From { get; set; }
		public string To { get; set; }
		public string Subject { get; set; }
		public string TextBody { get; set; }

		internal void CheckLicense()
		{
			throw new InvalidOperationException($"The EASendMail license code \"{m_licenseCode}\" is not valid.");
		}
	}
}
