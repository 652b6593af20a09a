// Stand-in of the host tool's API (entities of the system model): not the host tool itself.
using System;
using System.Collections.Generic;
using torneTec.SystemDesk.Entities.EntityFoundation;
using torneTec.SystemDesk.Entities.EntityFoundation.TypedElements;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// An entity with an id.
    /// </summary>
    public interface IEntityId
    {
        Guid Id { get; }
    }
}

namespace torneTec.SystemDesk.Entities.EntityFoundation
{
    /// <summary>
    /// Base of every entity.
    /// </summary>
    public class ValueElement : Core.IEntityId
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        public ValueElement Owner { get; set; }

        public string QualifiedName
        {
            get { return (Owner == null ? "" : Owner.QualifiedName) + "/" + Name; }
        }

        /// <summary>
        /// The system that owns this element: the top of its owner chain.
        /// </summary>
        public ValueElement OwnerSystemValue
        {
            get { return Owner == null ? this : Owner.OwnerSystemValue; }
        }
    }
}

namespace torneTec.SystemDesk.Entities.EntityFoundation.TypedElements
{
    /// <summary>
    /// List of referenced entities.
    /// </summary>
    public class TypedReferenceList<T> : List<T>
    {
        /// <summary>
        /// The targets that exist; the stand-in deletes none.
        /// </summary>
        public IEnumerable<T> AliveTargets
        {
            get { return this; }
        }
    }
}

namespace torneTec.SystemDesk.Entities.Topology
{
    using torneTec.SystemDesk.Entities.Communication;

    public class EcuInstanceValue : ValueElement
    {
        public List<CommunicationConnectorValue> Connectors { get; } = new List<CommunicationConnectorValue>();
    }

    /// <summary>
    /// The owner of a physical channel.
    /// </summary>
    public class CommunicationClusterValue : ValueElement
    {
        public long? Speed { get; set; }
    }
}

namespace torneTec.SystemDesk.Entities.Communication
{
    public class CommunicationConnectorValue : ValueElement
    {
        public ValueElement Channel { get; set; }
        public ValueElement CommunicationController { get; set; }
        public List<FramePortValue> OutgoingFramePorts { get; } = new List<FramePortValue>();
        public List<FramePortValue> IncomingFramePorts { get; } = new List<FramePortValue>();
    }

    public class CanCommunicationConnectorValue : CommunicationConnectorValue { }
    public class LinCommunicationConnectorValue : CommunicationConnectorValue { }
    public class FlexrayCommunicationConnectorValue : CommunicationConnectorValue { }

    public class FramePortValue : ValueElement
    {
        public TypedReferenceList<FrameTriggeringValue> FrameTriggerings { get; } = new TypedReferenceList<FrameTriggeringValue>();
    }

    public class FrameTriggeringValue : ValueElement
    {
        public FrameValue Frame { get; set; }
    }

    public class CanFrameTriggeringValue : FrameTriggeringValue { }
    public class LinFrameTriggeringValue : FrameTriggeringValue { }
    public class FlexrayFrameTriggeringValue : FrameTriggeringValue { }

    public class FrameValue : ValueElement
    {
        public List<PduToFrameMappingValue> PduToFrameMappings { get; } = new List<PduToFrameMappingValue>();
    }

    public class PduToFrameMappingValue : ValueElement
    {
        public PduValue Pdu { get; set; }
    }

    public class PduValue : ValueElement { }
    public class SignalIPduValue : PduValue { }
    public class MultiplexedIPduValue : PduValue { }
    public class DcmIPduValue : PduValue { }
    public class NmPduValue : PduValue { }
    public class NPduValue : PduValue { }
}

namespace torneTec.SystemDesk.Entities.Systems.ConnectionAnalysis
{
    public delegate void AnalyzeSystemDelegate(ValueElement system, ConnectionAnalyzer.AnalysisType analysisType);

    public static class ConnectionAnalyzer
    {
        public enum AnalysisType
        {
            Full
        }

        /// <summary>
        /// The stand-in takes the system as already analysed, since whoever calls the plug-in
        /// builds the connectors' frame ports: it changes nothing.
        /// </summary>
        public static void AnalyzeSystem(ValueElement system, AnalysisType analysisType)
        {
        }
    }
}
