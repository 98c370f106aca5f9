/*
 * Windows service that hosts the PlusWorkflowOptimaWebService over HTTP. OnStart reports
 * start-pending and then running to the service manager, and arms a one-shot timer. About one
 * second later the timer opens the WCF host on the timer thread, so OnStart returns before the
 * host exists. A host that fails to open stops the service. OnStop closes the host only if it
 * opened.
 */
using System;
using System.Timers;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Diagnostics;

namespace PlusWorkfowOptimaService
{
    public partial class Service1 : ServiceBase
    {
        private ServiceHost host;
        bool isHostOpen = false;
        public Service1()
        {
            SystemLogger.InitSystemLogger();
            SystemLogger.logInfo("Service1");
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            SystemLogger.InitSystemLogger();
            SystemLogger.logInfo("In OnStart ver. 1.0.8.0 for Optima 2024.1.1.794*");
            InitAndStartTimer();
        }
        /// <summary>
        /// The wait hint is in milliseconds (100 seconds); the state is set to running right after
        /// the timer is armed, before the host opens.
        /// </summary>
        private void InitAndStartTimer()
        {
            // Wywołanie sterownika systemowego w celu ustawienia numeru stanu usługi
            ServiceStatus ss = new ServiceStatus();
            ss.dwCurrentState = ServiceState.SERVICE_START_PENDING;
            ss.dwWaitHint = 100000;
            SetServiceStatus(this.ServiceHandle, ref ss);
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            // AutoReset false fires the timer once, so the host is opened only once.
            timer.Interval = 1 * 1000;
            timer.Elapsed += new ElapsedEventHandler(this.OnTimer);
            timer.Start();

            // Update numeru stanu usługi w systemie.
            ss.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(this.ServiceHandle, ref ss);
        }

        /// <summary>
        /// Exposes the contract at the "DodanieRejestru" endpoint with basic HTTP binding, plus
        /// metadata over HTTP GET and a "mex" endpoint.
        /// </summary>
        private void InitPlusWorkfowOptimaWebService()
        { 

            SystemLogger.logInfo("InitPlusWorkfowOptimaWebService.");
            try
            {
                // create the ServiceHost for the service's type and base address
                Type type = typeof(PlusWorkflowOptimaWebService);
                SystemLogger.logInfo("Create service on uri:" + Program.serviceURI);
                Uri httpUrl = new Uri(Program.serviceURI);
                host = new ServiceHost(type, httpUrl);

                // metadata behaviour
                ServiceMetadataBehavior metadataBehavior = new ServiceMetadataBehavior();
                metadataBehavior.HttpGetEnabled = true;
                host.Description.Behaviors.Add(metadataBehavior);

                // service endpoint; use basic http binding;implement the contract
                host.AddServiceEndpoint(type, new BasicHttpBinding(), "DodanieRejestru");
                host.AddServiceEndpoint(typeof(IMetadataExchange),
                       new BasicHttpBinding(), "mex");

                // start the service
                host.Open();
                isHostOpen = true;
            }
            catch (Exception ex)
            {
                SystemLogger.logInfo("Error:" + ex.Message);
                SystemLogger.logInfo("Error:" + ex.InnerException);
                SystemLogger.logInfo("Error:" + ex.StackTrace);
                // A failed open stops the whole service rather than leaving it running without a
                // host.
                Stop();
            }
        }

        public void OnTimer(Object sender, ElapsedEventArgs args)
        {
            SystemLogger.logInfo("Monitoring the System");
            InitPlusWorkfowOptimaWebService();
        }

        protected override void OnStop()
        {
            SystemLogger.logInfo("In onStop.");
            SystemLogger.clearLogger();
            // isHostOpen guards against closing a host that never opened.
            if (isHostOpen) {
            host.Close();
            };
        }

        protected override void OnContinue()
        {
            SystemLogger.logInfo("In OnContinue.");
        }
    }
}
