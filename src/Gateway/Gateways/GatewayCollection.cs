/*
 * Builds and owns the gateways described in gateways.xml under the configuration folder, keyed by
 * gateway name. start loads each gateway node, creates the gateway by reflection with the
 * collection's cancellation source, and starts it. stop cancels that source, stops each gateway
 * and clears the set. start makes a new source only when the old one is cancelled, so after a
 * stop/start cycle the rebuilt gateways get an uncancelled token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.Gateways
{
    public class GatewayCollection : Service
    {
        readonly SerializableDictionary<string, GatewayBase> gateways;
        readonly string gatewaysFile;
        /// <summary>
        /// Handed to every gateway built here; replaced only in start after a cancel, so gateways
        /// from a previous start keep the old, cancelled source.
        /// </summary>
        public CancellationTokenSource FThreadCancelationTokenSource;

        public SerializableDictionary<string, GatewayBase> Gateways
        {
            get { return gateways; }
        }

        public GatewayCollection()
        {
            gatewaysFile = Path.Combine(MainSystem.Context.Paths.Config, "gateways.xml");
            gateways = new SerializableDictionary<string, GatewayBase>();
            FThreadCancelationTokenSource = new CancellationTokenSource();
        }

        protected override void start()
        {
            if (FThreadCancelationTokenSource.IsCancellationRequested)
                FThreadCancelationTokenSource = new CancellationTokenSource();
            loadGateways();
            base.start();
        }

        protected override void stop()
        {
            // Cancelling first lets running job code that checks the token stop launching new work
            // while the gateways shut down.
            FThreadCancelationTokenSource.Cancel();
            foreach (string key in Gateways.Keys)
            {
                GatewayBase gateway;
                Gateways.TryGetValue(key, out gateway);
                if (gateway != null)
                {
                    gateway.Stop();
                }   
            }
            removeGateways();
            base.stop();
        }

        void loadGateways()
        {
            GatewayBase[] _gateways = getAllGateway(gatewaysFile);
            foreach (GatewayBase gateway in _gateways)
            {
                gateways.Add(gateway.Name, gateway);
                gateway.Start();
            }
        }

        void removeGateways()
        {
            gateways.Clear();
        }

        /// <summary>
        /// The file is loaded outside the try, so a missing or malformed file throws up to start. A
        /// problem with a single node is logged and that node is skipped, and the array holds only
        /// the gateways that were created.
        /// </summary>
        private GatewayBase[] getAllGateway(string gatewayFilePath)
        {
            var doc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(gatewayFilePath);

            var _gateways = new SerializableList<GatewayBase>();
            try
            {

                XmlNodeList nodes = doc.SelectNodes("/gateways/gateway");

                foreach (XmlNode node in nodes)
                {
                    string _name = null;
                    string _filePath = null;
                    string _type = null;
                    IDictionary<string, string> _config;

                    try
                    {

                        if (node.Attributes["name"] != null) _name = node.Attributes["name"].Value;
                        if (node.Attributes["file"] != null) _filePath = node.Attributes["file"].Value;
                        if (node.Attributes["type"] != null) _type = node.Attributes["type"].Value;
                        
                        _config = new SerializableDictionary<string, string>();
                        // Every child element becomes a config entry named after the element, e.g.
                        // <messageperpacket>10</messageperpacket> gives "messageperpacket" = "10".
                        foreach (XmlNode child in node.ChildNodes)
                            _config.Add(child.Name, child.InnerText);                       

                    }
                    catch (Exception ex)
                    {
                        Log.Warn(string.Format("EX gatewayprovider: Gateway configuration couldn't be read from xml node '{0}'.", node.InnerXml), ex);
                        continue;
                    }

                    if (!string.IsNullOrEmpty(_filePath))
                    {
                        _filePath = MainSystem.Context.Paths.ResolvePath(_filePath);
                    }

                    try
                    {
                        // With no file attribute the type is looked up in the calling assembly;
                        // otherwise the assembly is loaded by the name read from the resolved file
                        // path.
                        Assembly assembly = string.IsNullOrEmpty(_filePath) ? Assembly.GetCallingAssembly() : Assembly.Load(AssemblyName.GetAssemblyName(_filePath));
                        Type gatewayType = assembly.GetType(_type);

                        // The type needs a public constructor taking (string,
                        // IDictionary<string,string>, CancellationTokenSource). Without one,
                        // GetConstructor returns null, and the resulting exception is logged like
                        // any other creation failure, as is a missing type attribute.
                        var gateway = (GatewayBase)gatewayType.GetConstructor(new[] { typeof(string), typeof(IDictionary<string, string>), typeof(CancellationTokenSource) }).Invoke(new object[] { _name, _config, FThreadCancelationTokenSource });
                        _gateways.Add(gateway);

                        Log.DebugFormat("OK gatewayprovider: Gateway '{0}' has been added. Type: {1}.", _name, _type);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(string.Format("EX gatewayprovider: An error occurred while creating gateway '{0}'. Type: '{1}'.", _name, _type), ex);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Warn("EX gatewayprovider: An error occurred while loading gateways.", ex);
            }
            return _gateways.ToArray();
        }
    }
}
