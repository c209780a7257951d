/*
 * Plain stand-in for the product's licence server client (Zentevik.GALNENIA.SpeechExec.Enterprise
 * .LicenseClient), which can't be had. It always refuses: RequestLicense throws an
 * EnterpriseLicenseValidationException naming server, port and licence id, and opens no connection.
 */
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient.Exceptions;

namespace Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient
{
	public class LicenseClient
	{
		public enum LicenseId : uint
		{
			SEEDictationAssistant
		}

		private readonly string m_serverName;
		private readonly int m_serverPort;
		private readonly uint m_licenseId;

		/// <summary>
		/// The timeout, the callback and the cached licence name are kept by the real client only.
		/// </summary>
		public LicenseClient(string serverName, int serverPort, uint licenseId, int timeoutSeconds, object callback, string cachedLicenseName)
		{
			m_serverName = serverName;
			m_serverPort = serverPort;
			m_licenseId = licenseId;
		}

		public void RequestLicense()
		{
			throw new EnterpriseLicenseValidationException(
				$"The license server {m_serverName}:{m_serverPort} refused the license {(LicenseId)m_licenseId}.");
		}

		/// <summary>
		/// No licence is ever granted, so there is nothing to free.
		/// </summary>
		public void FreeLicense()
		{
		}

		public void DeInitialize()
		{
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient.Exceptions
{
	public class EnterpriseLicenseValidationException : System.Exception
	{
		public const string DEFAULT_VALIDATION_ERROR_LICENSE_DELETED_ON_SERVER = "The license was deleted on the server";

		public EnterpriseLicenseValidationException(string message) : base(message)
		{
		}
	}
}
