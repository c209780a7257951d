/*
 * Starts SEESRServerCommon as an SR server does: a class derived from SRServerMainBase whose worker
 * thread checks the blocking preconditions, tracks the start event when all passed and waits until
 * the server is stopped. Main stops it when Enter is pressed or standard input closes, and exits 0
 * when the blocking preconditions passed, 1 when not.
 */
using System;
using System.Linq;
using System.Threading;
using SEESRServerCommon.Logging;
using SEESRServerCommon.Server;
using SEESRServerCommon.Server.Helpers;
using SEESRServerCommon.Server.Licensing;
using Zentevik.GALNENIA.SpeechExec.Common.Constants;
using Zentevik.GALNENIA.SpeechExec.Enterprise.LicenseClient;

namespace SEESRServerCommon.Example
{
	public class ExampleSRServer : SRServerMainBase
	{
		private readonly SRServiceLicenseManager m_licenseManager = new SRServiceLicenseManager(LicenseClient.LicenseId.SEEDictationAssistant);
		private bool m_preconditionsPassed;

		public ExampleSRServer() : base(1000)
		{
		}

		public static int Main()
		{
			var server = new ExampleSRServer();
			server.Start();
			Console.ReadLine();
			server.Stop();
			return server.m_preconditionsPassed ? 0 : 1;
		}

		protected override void StartService()
		{
			new Thread(Work) { Name = "SRServerWorker" }.Start();
		}

		protected override void DeinitializeSteps()
		{
			m_licenseManager.FreeLicense();
		}

		private void Work()
		{
			try
			{
				var preconditions = new CommonPreconditions(m_licenseManager);
				var steps = preconditions.GetCommonPreconditionFunctions().Concat(new Func<SRServerPrecondition>[]
				{
					() => preconditions.CheckSRServerInputFolderValidity(SettingIDs.SR_SpeechKit_SRServerQueuedDictationsPath),
					preconditions.ValidateLicenseServerSettings,
					preconditions.RequestSRServiceLicense
				}).Select(PrintOutcome).ToArray();

				m_preconditionsPassed = new PreconditionsHelper().CheckBlockingPreconditions(new EventLogger(), steps);
				Console.WriteLine(m_preconditionsPassed ? "All blocking preconditions passed." : "A blocking precondition failed.");
				if (!m_preconditionsPassed)
				{
					return;
				}

				InitializeTelemetryAndTrackStartEvent(("SREngine", new SREngineSelector().GetSREngineType()));
				while (!m_serviceStoptokenSource.IsCancellationRequested)
				{
					waitLoop();
				}
			}
			finally
			{
				RunDeinitialize();
			}
		}

		private static Func<SRServerPrecondition> PrintOutcome(Func<SRServerPrecondition> step)
		{
			return () =>
			{
				var outcome = step();
				Console.WriteLine($"{outcome.Status}: {outcome.Name}");
				if (outcome.Exception != null)
				{
					Console.WriteLine("  " + outcome.Exception.Message);
				}
				return outcome;
			};
		}
	}
}
