using System.Collections.Generic;
using System.Linq;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EntityFoundation;
using torneTec.SystemDesk.Entities.Topology;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Example
{
    /// <summary>
    /// Does the host's part: builds an ECU with its connectors, frames, PDUs and ECU configuration.
    /// </summary>
    public class EcuBuilder
    {
        public EcuInstanceValue Ecu { get; } = new EcuInstanceValue { Name = "Ecu" };
        public EcuConfiguration Configuration { get; }
        public List<PduValue> Pdus { get; } = new List<PduValue>();

        /// <param name="modules">The names of the configured modules, such as EcuC, Com or DsIdBusIf</param>
        public EcuBuilder(params string[] modules)
        {
            Configuration = new EcuConfiguration { Name = "EcuConfiguration", Owner = Ecu };
            foreach (string module in modules)
            {
                Configuration.Modules.Add(new ModuleConfiguration { Name = module, Owner = Configuration, DefinitionReference = "/torneTec_Sim/" + module });
            }
        }

        public ModuleConfiguration Module(string name)
        {
            return Configuration.Modules.FirstOrDefault(m => m.Name == name);
        }

        public T Connector<T>(string name, long? speed) where T : CommunicationConnectorValue, new()
        {
            var connector = new T
            {
                Name = name,
                Channel = new ValueElement { Name = name + "Channel", Owner = new CommunicationClusterValue { Name = name + "Cluster", Speed = speed } },
                CommunicationController = new ValueElement { Name = name + "Controller", Description = name + " controller" }
            };
            connector.OutgoingFramePorts.Add(new FramePortValue());
            connector.IncomingFramePorts.Add(new FramePortValue());
            Ecu.Connectors.Add(connector);
            return connector;
        }

        public T Pdu<T>(string name) where T : PduValue, new()
        {
            var pdu = new T { Name = name };
            Pdus.Add(pdu);
            return pdu;
        }

        /// <summary>
        /// A frame with the PDUs, triggered on the connector's incoming or outgoing frame port.
        /// </summary>
        public void Frame<T>(CommunicationConnectorValue connector, bool received, params PduValue[] pdus) where T : FrameTriggeringValue, new()
        {
            var frame = new FrameValue { Name = pdus[0].Name + "Frame" };
            frame.PduToFrameMappings.AddRange(pdus.Select(p => new PduToFrameMappingValue { Pdu = p }));
            (received ? connector.IncomingFramePorts : connector.OutgoingFramePorts)[0].FrameTriggerings.Add(new T { Frame = frame });
        }

        /// <summary>
        /// What the EcuC step leaves: a Pdu container per PDU and a routing table with a path per PDU.
        /// </summary>
        public void RunEcuC()
        {
            ModuleConfiguration ecuC = Module("EcuC");
            var collection = new EcuConfigurationContainer { Name = "PduCollection", Owner = ecuC, DefinitionReference = ecuC.DefinitionReference + "/PduCollection" };
            ecuC.Container.Add(collection);
            IPduRoutingTable table = Configuration.IPduRoutingTable;
            table.IPduPathDictionary = new Dictionary<PduValue, List<IPduPath>>();
            foreach (PduValue pdu in Pdus)
            {
                var container = new EcuConfigurationContainer { Name = pdu.Name, Owner = collection, DefinitionReference = collection.DefinitionReference + "/Pdu" };
                ecuC.Container.Add(container);
                var path = new IPduPath { GlobalPdu = container };
                table.AddIPduPath(path);
                table.IPduPathDictionary[pdu] = new List<IPduPath> { path };
            }
        }

        /// <summary>
        /// As after an import: a new routing table with fresh paths for the same global PDUs.
        /// </summary>
        public void Import()
        {
            var table = new IPduRoutingTable { UsedModules = Configuration.IPduRoutingTable.UsedModules };
            foreach (IPduPath path in Configuration.IPduRoutingTable.IPduPaths)
            {
                table.AddIPduPath(new IPduPath { GlobalPdu = path.GlobalPdu, Direction = path.Direction, DestModules = path.DestModules, SourceModule = path.SourceModule });
            }
            Configuration.IPduRoutingTable = table;
        }
    }
}
