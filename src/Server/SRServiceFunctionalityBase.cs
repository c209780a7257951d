namespace SEESRServerCommon.Server
{
    /// <summary>
    /// 
    /// Base class for all SR server (currently 3 or 4).
    /// 
    /// </summary>
    public abstract class SRServiceFunctionalityBase : ISRServiceFunctionality
    {
        protected abstract void StartService();

        /// <summary>
        /// One-time stuff to do after all components (Remoting, Sockets, Watcher....) up&amp;running.
        /// </summary>
        protected void PreStart()
        {
        }

        public virtual void Start()
        {
            PreStart();
            StartService();
        }

        public virtual void Stop()
        {
        }
    }
}
