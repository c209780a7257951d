using System;
using System.Threading;

namespace SEESRServerCommon.Server
{
    /// <summary>
    /// 
    /// Base class for the derived main objects (main class which manage the logic of the program actually)
    /// Contains a sample for a worker thread "wait-loop" and some common variables. 
    /// This class can be called "CSingleton".
    /// 
    /// </summary>
    public abstract class SRServerMainBase : SRServiceFunctionalityBase
    {
        private const uint DEFAULT_WAIT_LOOP_TIME_MILLISECONDS = 10000;

        protected CancellationTokenSource m_serviceStoptokenSource;

        /// <summary>
        /// Gets signaled when Worker Thread has ended its work.
        /// </summary>
        protected ManualResetEvent m_isWorkerThreadStopped;

        protected TimeSpan m_waitLoopTime = TimeSpan.FromMilliseconds(DEFAULT_WAIT_LOOP_TIME_MILLISECONDS);

        public SRServerMainBase(uint waitLoopTimeMilliseconds = DEFAULT_WAIT_LOOP_TIME_MILLISECONDS) : base()
        {
            Zentevik.GALNENIA.SpeechExec.Core.Extensions.Preconditions.Precondition.RequireNonZero(waitLoopTimeMilliseconds);

            m_serviceStoptokenSource = new CancellationTokenSource();

            m_isWorkerThreadStopped = new ManualResetEvent(false);

            m_waitLoopTime = TimeSpan.FromMilliseconds(waitLoopTimeMilliseconds);
        }

        protected void waitLoop()
        {
            Thread.Sleep(m_waitLoopTime);
        }

        // called on Microsoft SCM Stop Service event
        override public void Stop()
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogC("SRServerMainBase.Stop", "Stop");
            m_serviceStoptokenSource.Cancel();

            // the time out for the system is 2 minutes
            // if we do not quit within the 2 minutes (Worker) it will crash! 
            // during stress testing, it looks like this is not enough
            int numTries = 100;
            for (int i = 0; i < numTries; i++)
            {
                Zentevik.GALNENIA.SpeechExec.Trace.LogDebug("Waiting for _isWorkerThreadStopped: " + (numTries - i).ToString());
                // we can not block in here... because this is using many times after Stop has been called   
                if (m_isWorkerThreadStopped.WaitOne(TimeSpan.FromSeconds(1)))
                {
                    // quit the loop
                    Zentevik.GALNENIA.SpeechExec.Trace.LogDebug("_isWorkerThreadStopped Stopped!");
                    break;
                }
            }

            SpeechExec.Analytics.SEETelemetry.TelemetryFlushingTask?.Wait(TimeSpan.FromSeconds(10));
        }

        protected abstract void DeinitializeSteps();

        protected void RunDeinitialize()
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("SRServerMainBase", "RunDeinitialize");
            try
            {
                DeinitializeSteps();
            }
            // Properly signal that the work is done and the thread can be stopped gracefully
            finally
            {
                m_isWorkerThreadStopped.Set();
            }
        }

        /// <summary>
        /// SHARED/COMMON wrapper function to initialize the singleton(s) and track a SR Server start events with configured
        /// telemetry properties. <see cref="SpeechExec.Analytics.SEETelemetry"/>
        /// </summary>
        /// <param name="telemetryProperties"></param>
        protected void InitializeTelemetryAndTrackStartEvent(params (string Key, object Value)[] telemetryProperties)
        {
            Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("SRServerMainBase", "InitializeTelemetryAndTrackStartEvent");
            try
            {
                Zentevik.GALNENIA.SpeechExec.Trace.Log("Initializing application analytics");
                var seeRootPath = Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.CommonRegistrySettings.CommonInstance.SEERoot;
                var readOnlyRepositorySettings = new Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.Enterprise.ReadOnlyRepositorySettings(seeRootPath);
                SpeechExec.Analytics.SEETelemetry.Initialize(SpeechExec.Analytics.TelemetryClientApp.SRServer, readOnlyRepositorySettings.TE);
                SpeechExec.Analytics.SEETelemetry.TrackEvent(SpeechExec.Analytics.SEETelemetryConstants.SEETelemetryEvent_SRServerStarted, telemetryProperties);
            }
            catch (Exception ex)
            {
                Zentevik.GALNENIA.SpeechExec.Trace.LogError(ex);
            }
        }
    }
}
