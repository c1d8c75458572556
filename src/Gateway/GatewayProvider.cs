/*
 * Builds the gateway's sub-services once, in the constructor, and exposes each through a read-only
 * property. The service lifecycle then starts and stops only some of them: messages, router,
 * incoming, gateway collection and jobs. Formatters, message types, templates and the CSV report
 * are created here but are never started or stopped by this class. Start runs base.start() first
 * and then the five services. Stop runs the five in a different order from start, logs before each
 * one, and calls base.stop() last.
 */
using System.IO;
using SMSCenter.Gateway;
using SMSCenter.Gateway.Formatter;
using SMSCenter.Gateway.Gateways;
using SMSCenter.Gateway.Incoming;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.Gateway.Routes;
using SMSCenter.Gateway.Templates;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway
{
	public class GatewayProvider : Service
	{

		#region Properties

		/// <summary>
		/// All fields are readonly and assigned once in the constructor, so the properties below
		/// return the same instances for the provider's whole lifetime.
		/// </summary>
		private readonly GatewayVariables m_variables;
		private readonly FormatterProvider m_formatters;
		private readonly GatewayCollection m_gatewayCollection;
		private readonly MessageProvider m_messages;
		private readonly MessageTypeManagerService m_messageTypes;
		private readonly RouteProvider m_router;
		private readonly IncomingProvider m_incoming;
		private readonly GatewayGlobalJob m_jobs;
		private readonly TemplateManager m_templates;
		private readonly MessageCsvReportProvider m_messageReport;


		public GatewayVariables Variables
		{
			get { return m_variables; }
		}

		

		public FormatterProvider Formatters
		{
			get { return m_formatters; }
		}

		public GatewayCollection GatewayCollection
		{
			get { return m_gatewayCollection; }
		}

		public MessageProvider Messages
		{
			get { return m_messages; }
		}

		public MessageTypeManagerService MessageTypes
		{
			get { return m_messageTypes; }
		}

		public RouteProvider Router
		{
			get { return m_router; }
		}

		public IncomingProvider Incoming
		{
			get { return m_incoming; }
		}

		public GatewayGlobalJob Jobs
		{
			get { return m_jobs; }
		}

        public TemplateManager Templates
        {
            get { return m_templates; }
        }

		public MessageCsvReportProvider MessagesCsvReport
		{
			get { return m_messageReport; }
		}
		#endregion

		#region Constructors

		public GatewayProvider()
		{
			// The variables are loaded from gatewayVariables.xml under the configured config
			// folder, so MainSystem.Context and its paths must be ready before this provider is
			// constructed.
			m_variables = new GatewayVariables(Path.Combine(MainSystem.Context.Paths.Config, "gatewayVariables.xml"));
			m_formatters = new FormatterProvider();
			m_gatewayCollection = new GatewayCollection();
			m_messages = new MessageProvider();
			m_messageTypes = new MessageTypeManagerService();
			m_router = new RouteProvider();
			m_incoming = new IncomingProvider();
			m_jobs = new GatewayGlobalJob();
            m_templates = new TemplateManager();
			m_messageReport = new MessageCsvReportProvider();
			
		}


        /// <summary>
        /// Messages is started before Router, Incoming and GatewayCollection, and Jobs is started
        /// last, after every service it could act on is running.
        /// </summary>
        protected override void start()
        {
            base.start();

            Messages.Start();
            
            Router.Start();
            
            Incoming.Start();

            
            GatewayCollection.Start();
            Jobs.Start();
        }
        /// <summary>
        /// Messages and jobs are stopped before the gateway collection, incoming and router, which
        /// stops new work before its consumers. Base shutdown runs only after all five services are
        /// stopped.
        /// </summary>
        protected override void stop()
        {
            MainSystem.Context.LogSystemInfo("MainSystem stops - 5 : Gateway stopping, messages stopping");
            m_messages.Stop();
            MainSystem.Context.LogSystemInfo("MainSystem stops - 5 : Gateway stopping, jobs stopping");
            m_jobs.Stop();
            MainSystem.Context.LogSystemInfo("MainSystem stops - 5 : Gateway stopping, gatewaycollection stopping");
            GatewayCollection.Stop();
            MainSystem.Context.LogSystemInfo("MainSystem stops - 5 : Gateway stopping, incoming stopping");
            Incoming.Stop();
            MainSystem.Context.LogSystemInfo("MainSystem stops - 5 : Gateway stopping, router stopping");
            Router.Stop();
            
            base.stop();
        }
	
	
	#endregion
	}
}
