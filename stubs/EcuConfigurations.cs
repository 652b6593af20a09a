// Stand-in of the host tool's API (ECU configurations and their I-PDU routing table): not the host tool itself.
using System;
using System.Collections.Generic;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations.Core;
using torneTec.SystemDesk.Entities.EntityFoundation;

namespace torneTec.SystemDesk.Entities.EcuConfigurations
{
    /// <summary>
    /// The configuration of an ECU; its Owner is the EcuInstanceValue.
    /// </summary>
    public class EcuConfiguration : ValueElement
    {
        public List<ModuleConfiguration> Modules { get; } = new List<ModuleConfiguration>();
        public IPduRoutingTable IPduRoutingTable { get; set; } = new IPduRoutingTable();
    }

    public class ModuleConfiguration : ValueElement
    {
        public string DefinitionReference { get; set; }

        /// <summary>
        /// Every container of the module, sub-containers included.
        /// </summary>
        public List<EcuConfigurationContainer> Container { get; } = new List<EcuConfigurationContainer>();
    }

    public class EcuConfigurationContainer : ValueElement
    {
        public string DefinitionReference { get; set; }
        public List<ParameterValue> ParameterValues { get; } = new List<ParameterValue>();
        public List<ReferenceValue> ReferenceValues { get; } = new List<ReferenceValue>();
    }

    [Flags]
    public enum ComStackModuleType
    {
        None = 0,
        LinTp = 1,
        FrTp = 2
    }

    [Flags]
    public enum IPduDirectionType
    {
        reception = 1,
        transmission = 2
    }

    /// <summary>
    /// I-PDU routing table.
    /// </summary>
    public class IPduRoutingTable
    {
        private readonly List<IPduPath> iPduPaths = new List<IPduPath>();

        /// <summary>
        /// The paths of each PDU; null until the EcuC step has run.
        /// </summary>
        public Dictionary<PduValue, List<IPduPath>> IPduPathDictionary { get; set; }
        public IEnumerable<IPduPath> IPduPaths
        {
            get { return iPduPaths; }
        }
        public ComStackModuleType UsedModules { get; set; }

        public void AddIPduPath(IPduPath iPduPath)
        {
            iPduPaths.Add(iPduPath);
        }
    }

    /// <summary>
    /// I-PDU path.
    /// </summary>
    public class IPduPath
    {
        private List<EcuConfigurationContainer> destinationIPdus = new List<EcuConfigurationContainer>();

        /// <summary>
        /// The EcuC Pdu container of the path.
        /// </summary>
        public EcuConfigurationContainer GlobalPdu { get; set; }
        public IPduDirectionType Direction { get; set; }
        public ComStackModuleType DestModules { get; set; }
        public ComStackModuleType SourceModule { get; set; }
        public EcuConfigurationContainer SourceIPdu { get; set; }
        public IEnumerable<EcuConfigurationContainer> DestinationIPdus
        {
            get { return destinationIPdus; }
        }

        public void AddDestinationIPdu(EcuConfigurationContainer destination)
        {
            if (!destinationIPdus.Contains(destination))
            {
                destinationIPdus.Add(destination);
            }
        }

        public object DeepCopy()
        {
            var copy = (IPduPath)MemberwiseClone();
            copy.destinationIPdus = new List<EcuConfigurationContainer>(destinationIPdus);
            return copy;
        }
    }
}

namespace torneTec.SystemDesk.Entities.EcuConfigurations.Core
{
    public class ParameterValue : ValueElement
    {
        public string DefinitionReference { get; set; }
        public string ValueString { get; set; }
    }

    public class ReferenceValue : ValueElement
    {
        public string DefinitionReference { get; set; }
        public EntityReference ValueReference { get; set; }
    }

    public class EntityReference
    {
        public ValueElement TargetObject { get; set; }
    }
}
