/*
 * Fills a DsIdBusIf module configuration from the ECU's LIN and FlexRay connectors and links the
 * resulting PDU containers into the ECU configuration's IPdu routing table. The static entry
 * points build an instance with the ECU, its configuration and the connection analyzer, then run
 * the matching instance method. An update first checks that EcuC exists and the routing table was
 * built, then runs connection analysis. It then creates controller and PDU containers while
 * recording each PDU container's IPduPath in pduList, numbers the PDUs, exports the wrapper and
 * attaches the exported containers to those paths. The after-import path rebuilds the same links
 * from containers already in the module configuration.
 */
#region Using

using torneTec.CmnEcuConfigBaseServices;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EcuConfigurations.Core;
using torneTec.SystemDesk.Entities.EntityFoundation;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.TypedElements;
using torneTec.SystemDesk.Entities.Systems.ConnectionAnalysis;
using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Libraries.BSWPluginBase;
using torneTec.SystemDesk.Libraries.EcuConfigurationServices.WrapperEntityImportExport;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_OffSim_3_2_1;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Exceptions;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Extensions;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using EnumDsIdBusIfPduDirection = torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_OffSim_3_2_1.EnumDsIdBusIfPduDirection;
using EnumDsIdBusIfSimulatedProtocol = torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_OffSim_3_2_1.EnumDsIdBusIfSimulatedProtocol;

#endregion 

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Internal
{
    /// <summary>
    ///     Contains the functionality of the plugin.
    /// </summary>
    public class DsIdBusIfConfigPlugin
    {
        /// <summary>
        /// Built in the constructor from the interactive flag; every error path submits a message
        /// through it before throwing DsIdBusIfPluginException.
        /// </summary>
        private readonly MessageWrapper messageWrapper;
        /// <summary>
        /// Set by the instance update before any other step runs, and read by the container
        /// creation, handle numbering and export steps; the after-import path never sets it.
        /// </summary>
        private IDsIdBusIf idBusIfWrapper;
        private EcuInstanceValue ecu;
        private EcuConfiguration ecuConfiguration;
        /// <summary>
        /// Maps each PDU container to the routing path chosen for it; recreated at the start of
        /// every internal update and read afterwards by UpdateIPduPaths. Inside
        /// InternalUpdateIdBusIfConfiguration a local of the same name hides it, so the field is
        /// reached through this.pduList.
        /// </summary>
        private Dictionary<IDsIdBusIfPdu, IPduPath> pduList;
        /// <summary>
        /// These flags are computed at the start of InternalUpdateIdBusIfConfiguration, before the
        /// connector loop, because IncludePdu reads them to decide which PDU kinds get containers.
        /// </summary>
        private bool comAvailable;
        private bool ipdumAvailable;
        private bool dcmAvailable;
        private bool frTpAvailable;
        private bool linTpAvailable;
        private bool nmAvailable;
        /// <summary>
        /// When null, the connection analysis step of the update is skipped; both static entry
        /// points assign ConnectionAnalyzer.AnalyzeSystem.
        /// </summary>
        private AnalyzeSystemDelegate connectionAnalysisMethod;


        #region Private Constructors

        /// <summary>
        ///     Constructor used in Interactive or Start mode.
        /// </summary>
        /// <param name="runsInteractive"></param>
        private DsIdBusIfConfigPlugin(bool runsInteractive)
        {
            // The interactive flag is true only for PluginMessageMode.Interactive and decides how
            // the wrapper reports messages.
            messageWrapper = new MessageWrapper(runsInteractive);
        }

        #endregion 

        #region Methods

        /// <summary>
        ///     Static method to start instance method UpdateConfiguration.
        /// </summary>
        /// <param name="ecuConfiguration"></param>
        /// <param name="idBusIf"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static IDsIdBusIf UpdateDsIdBusIfConfiguration(EcuConfiguration ecuConfiguration, IDsIdBusIf idBusIf, PluginMessageMode mode)
        {
            // A null idBusIf is returned as it is, without building a plugin instance.
            if (idBusIf != null)
            {
                // Only DsIdBusIfPluginException is caught, after its message has already been
                // submitted; changes written to idBusIf before the throw stay, and other exception
                // types reach the caller.
                try
                {
                    // The owner is cast with as, so ecu is null when the configuration is not
                    // owned by an EcuInstanceValue.
                    var plugin =
                        new DsIdBusIfConfigPlugin(mode == PluginMessageMode.Interactive)
                            {
                                connectionAnalysisMethod = ConnectionAnalyzer.AnalyzeSystem,
                                ecu = ecuConfiguration.Owner as EcuInstanceValue,
                                ecuConfiguration = ecuConfiguration
                            };
                    plugin.UpdateDsIdBusIfConfiguration(idBusIf);
                }
                catch (DsIdBusIfPluginException)
                {
                }
            }
            // The same object that was passed in is returned, whether the update finished or
            // stopped on a plugin exception.
            return idBusIf;
        }

        void UpdateDsIdBusIfConfiguration(IDsIdBusIf idBusIf)
        {
            if (idBusIf == null) throw new ArgumentNullException("idBusIf");
            // Throw exception if the EcuConfiguration entity does not contain an EcuC configuration.
            if (ecuConfiguration.IPduRoutingTable.IPduPathDictionary == null)
            {
                // A missing path dictionary gets one of two messages: EcuC is present but its
                // plugin has not run yet, or there is no EcuC module at all.
                if (ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/EcuC", StringComparison.InvariantCulture)))
                {
                    messageWrapper.Submit(new EcuCPluginNotRunErrorMessage());
                    throw new DsIdBusIfPluginException("Update EcuC configuration before updating the DsIdBusIf configuration.");
                }
                else
                {
                    messageWrapper.Submit(new NoEcuCConfigurationErrorMessage());
                    throw new DsIdBusIfPluginException("No EcuC configuration available.");
                }
            }
            // Even with a built path dictionary, the update stops unless a module whose definition
            // reference ends with "/EcuC" exists.
            if (!ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/EcuC", StringComparison.InvariantCulture)))
            {
                messageWrapper.Submit(new NoEcuCConfigurationErrorMessage());
                throw new DsIdBusIfPluginException("No EcuC configuration available.");
            }

            // Stored before the analysis and the internal update, since both later steps work on
            // this wrapper.
            this.idBusIfWrapper = idBusIf;

            // Update the values of the OwnerSystemValue property.
            if (connectionAnalysisMethod != null)
                connectionAnalysisMethod(ecuConfiguration.OwnerSystemValue, ConnectionAnalyzer.AnalysisType.Full);

            // Creates the controller and PDU containers and fills pduList, which the next step
            // depends on.
            InternalUpdateIdBusIfConfiguration();
	    	
	    	// Must run after the internal update: it exports the finished wrapper and walks
	    	// pduList to link the exported containers to routing paths.
	    	UpdateIPduPaths();     
        }

        void InternalUpdateIdBusIfConfiguration()
        {
            // Each flag tests the end of the definition reference, case-sensitively; for example
            // ".../Com" sets comAvailable while ".../ComM" does not, because the match includes
            // the leading slash.
            comAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/Com", StringComparison.InvariantCulture));
            ipdumAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/IpduM", StringComparison.InvariantCulture));
            dcmAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/Dcm", StringComparison.InvariantCulture));
            frTpAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/FrTp", StringComparison.InvariantCulture));
            linTpAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/LinTp", StringComparison.InvariantCulture));
            nmAvailable = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/Nm", StringComparison.InvariantCulture));

            // A fresh map per run, so paths recorded in an earlier run are not reused.
            pduList = new Dictionary<IDsIdBusIfPdu, IPduPath>();            

            // Both lists are disposed at the end of the block; containers are looked up or created
            // by name through CreateOrGetContainer on these lists.
            using (SynchronizedContainerList<IDsIdBusIfIdealizedController> controllerList =
                new SynchronizedContainerList<IDsIdBusIfIdealizedController>(this.idBusIfWrapper.DsIdBusIfIdealizedController))
            using (SynchronizedContainerList<IDsIdBusIfPdu> pduList =
                new SynchronizedContainerList<IDsIdBusIfPdu>(this.idBusIfWrapper.DsIdBusIfPdu))
            {
                // add a new controller configuration for every LIN or FlexRay controller.
                
                foreach (CommunicationConnectorValue connectorValue in ecu.Connectors)
                {
                    // skip abstract connector, too
                    Type connectorType = connectorValue.GetType();
                    // The type checks are exact, so the base connector class and CAN connectors
                    // are skipped; connectors missing a channel or a controller are skipped as
                    // well.
                    if ((connectorType != typeof(CommunicationConnectorValue)) &&
                        (connectorType != typeof (CanCommunicationConnectorValue)) &&
                        connectorValue.Channel != null && connectorValue.CommunicationController != null)
                    {
                        // The controller container is made first because each PDU container stores
                        // a reference string taken from it.
                        var controllerConfigurationContainer = UpdateControllerConfiguration(controllerList, connectorValue);

                        UpdateIPdusForSpecificConnector(
                            pduList, controllerConfigurationContainer, connectorValue);
                    }
                }
            }

            // Calculate the handle ids for the TX / RX IPdus
            int rxIPduHandleId = 0;
            int txIPduHandleId = 0;
            // TX and RX keep separate counters over every PDU in the wrapper in list order; for
            // TX, RX, TX, RX the TX PDUs get 0 and 1 and the RX PDUs also get 0 and 1, while a PDU
            // with any other direction keeps its old id.
            foreach (IDsIdBusIfPdu pdu in idBusIfWrapper.DsIdBusIfPdu)
            {
                if (pdu.DsIdBusIfPduDirection == EnumDsIdBusIfPduDirection.TX)
                {
                    pdu.DsIdBusIfPduHandleId = txIPduHandleId++;
                }
                else if (pdu.DsIdBusIfPduDirection == EnumDsIdBusIfPduDirection.RX)
                {
                    pdu.DsIdBusIfPduHandleId = rxIPduHandleId++;
                }
            }
            // Check if the Det module is available in this configuration.
            idBusIfWrapper.DsIdBusIfGeneral.DsIdBusIfDevErrorDetect = ecuConfiguration.Modules.Any(m => m.DefinitionReference.EndsWith("/Det", StringComparison.InvariantCulture));
        }

        /// <summary>
        /// The container name joins controller and channel names, for example "Ctrl1" and "ChA"
        /// give "Ctrl1ChA", so one controller on two channels yields two containers and a rerun
        /// reuses the same one.
        /// </summary>
        IDsIdBusIfIdealizedController UpdateControllerConfiguration(
            SynchronizedContainerList<IDsIdBusIfIdealizedController> configList, CommunicationConnectorValue connectorValue)
        {
            IDsIdBusIfIdealizedController config =
                    configList.CreateOrGetContainer(
                        connectorValue.CommunicationController.Name + connectorValue.Channel.Name);

            // configure the connected channel
            config.DsIdBusIfConnectedChannelName = connectorValue.Channel.Name;

            // configure the speed of the connected channel
            CommunicationClusterValue clusterValue = ((CommunicationClusterValue)connectorValue.Channel.Owner);
            // When the cluster has no speed, the container keeps whatever speed it held before.
            if (clusterValue.Speed.HasValue)
            {
                config.DsIdBusIfConnectedChannelSpeed = clusterValue.Speed.Value;
            }

            // configure the simulated protocol
            if (connectorValue is LinCommunicationConnectorValue)
            {
                // Besides the protocol, the matching transport module flag is ORed into the
                // routing table's UsedModules, so flags set by earlier connectors are kept.
                config.DsIdBusIfSimulatedProtocol = EnumDsIdBusIfSimulatedProtocol.LIN;
                ecuConfiguration.IPduRoutingTable.UsedModules |= ComStackModuleType.LinTp;
            }
            else if (connectorValue is FlexrayCommunicationConnectorValue)
            {
                config.DsIdBusIfSimulatedProtocol = EnumDsIdBusIfSimulatedProtocol.FlexRay;
                ecuConfiguration.IPduRoutingTable.UsedModules |= ComStackModuleType.FrTp;
            }

            // configure the description
            config.Description = connectorValue.CommunicationController.Description;
            // The container is returned so the caller can pass it to the PDU update of the same
            // connector.
            return config;
        }

        /// <summary>
        /// Runs one pass over outgoing frame ports for TX and one over incoming ports for RX.
        /// Containers are found by name in both passes, so a PDU reached in both ends with RX
        /// direction and references to every controller it was seen on.
        /// </summary>
        void UpdateIPdusForSpecificConnector(SynchronizedContainerList<IDsIdBusIfPdu> ipdus, IDsIdBusIfIdealizedController controller, CommunicationConnectorValue connector)
        {           
            // Update the TX pdus
            foreach (FrameTriggeringValue frameTriggering in GetFrameTriggerings(connector.OutgoingFramePorts))
            {
                // The exact runtime type picks the name prefix and the routing module below; other
                // triggering types keep the plain PDU name and the module None.
                Type frameTriggeringType = frameTriggering.GetType();
            
                // GetFrameTriggerings already rejected LIN frames with more than one mapping, so a
                // LIN frame reaches this loop with exactly one.
                foreach (PduToFrameMappingValue pduMapping in frameTriggering.Frame.PduToFrameMappings)
                {
                    // Only FrameTriggeringValues that's Frame contains SignalIPdus should be configured.
                    if (IncludePdu(pduMapping.Pdu, frameTriggering))
                    {
                        string pduName = pduMapping.Pdu.Name;
                        // if protocol is LIN or FlexRay the pdu name is prefixed.
                        if (frameTriggeringType == typeof(LinFrameTriggeringValue))
                        {
                            // For example a PDU named "Diag" on a LIN frame gets the container
                            // "LinIfDiag"; with FlexRay it would be "FrIfDiag".
                            pduName = "LinIf" + pduName;
                        }
                        else if (frameTriggeringType == typeof(FlexrayFrameTriggeringValue))
                        {
                            pduName = "FrIf" + pduName;
                        }
                        IDsIdBusIfPdu pduConfig = ipdus.CreateOrGetContainer(pduName);

                        // Configure the IPdu direction
                        pduConfig.DsIdBusIfPduDirection = EnumDsIdBusIfPduDirection.TX;

                        // Configure the controller reference
                        string reference = controller.ToString();
                        // The controller's string form is the reference; it is added only once, so
                        // a PDU sent on several controllers lists each one.
                        if (!pduConfig.DsIdBusIfControllerReference.Contains(reference))
                        {
                            pduConfig.DsIdBusIfControllerReference.Add(reference);
                        }

                        // Configure the target pdu name
                        pduConfig.DsIdBusIfTargetPduName = pduMapping.Pdu.GetPduRPduName(false);

                        ComStackModuleType destModule = ComStackModuleType.None;
                        if (frameTriggeringType == typeof(LinFrameTriggeringValue))
                        {
                            destModule = ComStackModuleType.LinTp;
                        }
                        else if (frameTriggeringType == typeof(FlexrayFrameTriggeringValue))
                        {
                            destModule = ComStackModuleType.FrTp;
                        }
                        // Null means the PDU has no entry in the routing table; the PDU reference
                        // is then cleared below instead of raising an error.
                        IPduPath iPduPath = CreateOrGetIPduPath(pduMapping.Pdu, destModule, IPduDirectionType.transmission);
                        if (iPduPath != null)
                        {
                            // A path without a global PDU is treated as an EcuC update that has
                            // not run, and the update stops.
                            if (iPduPath.GlobalPdu == null)
                            {
                                messageWrapper.Submit(new EcuCPluginNotRunErrorMessage());
                                throw new DsIdBusIfPluginException("Update EcuC configuration before updating the DsIdBusIf configuration.");
                            }                       
                            // Configure the reference to the PDU
                            pduConfig.DsIdBusIfPduReference = iPduPath.GlobalPdu.QualifiedName;
                            // Direction and destination modules are ORed in, so a path used for
                            // both directions or by LIN and FlexRay keeps every flag.
                            iPduPath.Direction |= IPduDirectionType.transmission;
                            iPduPath.DestModules |= destModule;
                            
                            // Only the first path seen for a container is recorded; later
                            // connectors using the same container do not replace it.
                            if (!this.pduList.ContainsKey(pduConfig))
                            {
                                this.pduList.Add(pduConfig, iPduPath);
                            }
                        }
                        else
                        {                            
                            pduConfig.DsIdBusIfPduReference = null;
                        }
                    }
                }
            }

            // Update the RX pdus
            foreach (FrameTriggeringValue frameTriggering in GetFrameTriggerings(connector.IncomingFramePorts))
            {
                // Mirrors the TX pass, except for direction, the target name form and how the
                // source module is stored.
                Type frameTriggeringType = frameTriggering.GetType();
                
                foreach (PduToFrameMappingValue pduMapping in frameTriggering.Frame.PduToFrameMappings)
                {
                    //Only FrameTriggeringValues that's Frame contains SignalPduValues should be configured.
                    if (IncludePdu(pduMapping.Pdu, frameTriggering))
                    {
                        string pduName = pduMapping.Pdu.Name;
                        // if protocol is LIN or FlexRay the pdu name is prefixed.
                        if (frameTriggeringType == typeof(LinFrameTriggeringValue))
                        {
                            pduName = "LinIf" + pduName;
                        }
                        else if (frameTriggeringType == typeof(FlexrayFrameTriggeringValue))
                        {
                            pduName = "FrIf" + pduName;
                        }
                        IDsIdBusIfPdu pduConfig = ipdus.CreateOrGetContainer(pduName);

                        // Configure the IPdu direction
                        pduConfig.DsIdBusIfPduDirection = EnumDsIdBusIfPduDirection.RX;

                        // Configure the controller reference
                        string reference = controller.ToString();
                        if (!pduConfig.DsIdBusIfControllerReference.Contains(reference))
                        {
                            pduConfig.DsIdBusIfControllerReference.Add(reference);
                        }

                        // Configure the target pdu name
                        pduConfig.DsIdBusIfTargetPduName = pduMapping.Pdu.GetPduRPduName(true);

                        ComStackModuleType sourceModule = ComStackModuleType.None;
                        if (frameTriggeringType == typeof(LinFrameTriggeringValue))
                        {
                            sourceModule = ComStackModuleType.LinTp;
                        }
                        else if (frameTriggeringType == typeof(FlexrayFrameTriggeringValue))
                        {
                            sourceModule = ComStackModuleType.FrTp;
                        }
                        // For reception this may create a new path copy when no existing path fits
                        // the source module.
                        IPduPath iPduPath = CreateOrGetIPduPath(pduMapping.Pdu, sourceModule, IPduDirectionType.reception);
                        if (iPduPath != null)
                        {
                            if (iPduPath.GlobalPdu == null)
                            {
                                messageWrapper.Submit(new EcuCPluginNotRunErrorMessage());
                                throw new DsIdBusIfPluginException("Update EcuC configuration before updating the DsIdBusIf configuration.");
                            }
                            // Configure the reference to the PDU
                            pduConfig.DsIdBusIfPduReference = iPduPath.GlobalPdu.QualifiedName;
                            iPduPath.Direction |= IPduDirectionType.reception;
                            // Unlike the ORed destination modules of TX, the source module is
                            // assigned, so the last connector wins.
                            iPduPath.SourceModule = sourceModule;

                            if (!this.pduList.ContainsKey(pduConfig))
                            {
                                this.pduList.Add(pduConfig, iPduPath);
                            }
                        }
                        else
                        {
                            // As in the TX pass, a PDU outside the routing table keeps its
                            // container but loses its PDU reference.
                            pduConfig.DsIdBusIfPduReference = null;
                        }
                    }
                }
            }
        }
		
		/// <summary>
		/// Matches exact runtime types only: signal, multiplexed, Dcm and Nm PDUs follow their
		/// module flags, and an NPdu counts only on a FlexRay or LIN triggering whose transport
		/// module exists. Without a triggering, an NPdu, like any other type, is excluded.
		/// </summary>
		bool IncludePdu(PduValue pduValue, FrameTriggeringValue frameTriggering = null)
        {
            Type pduValueType = pduValue.GetType();

            if (pduValueType == typeof (SignalIPduValue))
            {
                return comAvailable;
            }
            if (pduValueType == typeof (MultiplexedIPduValue))
            {
                return ipdumAvailable;
            }
            if (pduValueType == typeof (DcmIPduValue))
            {
                return dcmAvailable;
            }

            if (pduValueType == typeof (NmPduValue))
            {
                return nmAvailable;
            }

            if (pduValueType == typeof (NPduValue) && frameTriggering != null)
            {
                Type frameTriggeringType = frameTriggering.GetType();
                if (frameTriggeringType == typeof (FlexrayFrameTriggeringValue))
                {
                    return frTpAvailable;
                }

                if (frameTriggeringType == typeof (LinFrameTriggeringValue))
                {
                    return linTpAvailable;
                }
            }
            return false;
        }

        /// <summary>
        /// A lazy iterator: the LIN check throws while the caller's loop is running, so PDUs from
        /// earlier triggerings are already updated when the exception arrives.
        /// </summary>
        IEnumerable<FrameTriggeringValue> GetFrameTriggerings(IEnumerable<FramePortValue> framePorts)
        {
            foreach (FramePortValue framePort in framePorts)
            {
                foreach (FrameTriggeringValue frameTriggering in framePort.FrameTriggerings.AliveTargets.OfType<FrameTriggeringValue>())
                {
                    // CAN triggerings, triggerings without a frame and frames without PDU mappings
                    // are skipped silently.
                    if (!(frameTriggering is CanFrameTriggeringValue) && frameTriggering.Frame != null && frameTriggering.Frame.PduToFrameMappings.Count > 0)
                    {
                        // A LIN frame may carry a single PDU; a second mapping ends the whole
                        // update with an error message.
                        if (frameTriggering is LinFrameTriggeringValue && frameTriggering.Frame.PduToFrameMappings.Count > 1)
                        {
                            messageWrapper.Submit(new OnlyOneIPduPerFrameAllowedErrorMessage(frameTriggering.Frame));
                            throw new DsIdBusIfPluginException("Only one IPDU per LIN frame allowed.");
                        }
                        yield return frameTriggering;
                    }
                }
             }
        }

        /// <summary>
        /// Links the exported DsIdBusIf containers to the paths collected in pduList. Nothing is
        /// linked when the module is missing or the export fails; the module is matched ignoring
        /// case, the PDU containers by exact name.
        /// </summary>
        private void UpdateIPduPaths()
        {
            ModuleConfiguration dsIdBusIfModuleConfiguration =
                ecuConfiguration.Modules.FirstOrDefault(m => m.DefinitionReference.EndsWith("/DsIdBusIf",
                                                                                        StringComparison.
                                                                                            InvariantCultureIgnoreCase));
            if (dsIdBusIfModuleConfiguration != null)
            {
                // The wrapper is written into the module configuration first, so containers
                // created in this run exist there before the lookup below.
                if (torneTec.SystemDesk.Libraries.EcuConfigurationServices.WrapperEntityImportExport.EntityExport.Export(dsIdBusIfModuleConfiguration, idBusIfWrapper) ==
                    EnumImportExportResult.Succeeded)
                {
                    foreach (KeyValuePair<IDsIdBusIfPdu, IPduPath> keyValuePair in pduList)
                    {
                        // A container is found by the end of its definition reference plus the
                        // wrapper PDU's name; a PDU without a matching container is skipped.
                        EcuConfigurationContainer dsIdBusIfPdu =
                            dsIdBusIfModuleConfiguration.Container.FirstOrDefault(
                                            c => c.DefinitionReference.EndsWith("DsIdBusIfPdu", StringComparison.InvariantCulture) && c.Name.Equals(keyValuePair.Key.GetName()));
                        if (dsIdBusIfPdu != null)
                        {
                            switch (keyValuePair.Key.DsIdBusIfPduDirection)
                            {
                                case EnumDsIdBusIfPduDirection.TX:
                                    // TX containers are added as a destination, so one path can
                                    // collect several, while an RX container replaces the single
                                    // source.
                                    keyValuePair.Value.AddDestinationIPdu(dsIdBusIfPdu);
                                    break;
                                case EnumDsIdBusIfPduDirection.RX:
                                    keyValuePair.Value.SourceIPdu = dsIdBusIfPdu;
                                    break;
                                default:
                                    // Only TX and RX are handled; any other direction stops the
                                    // loop with InvalidOperationException.
                                    throw new InvalidOperationException("Direction of DsIdBusIfPdu not supported.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the routing paths of a PDU. For reception it returns the first path whose
        /// source module is None or equals moduleType, otherwise deep-copies the first path with
        /// that module and registers the copy in the table and in the list. For transmission it
        /// returns the first path, and for a PDU outside the dictionary it returns null.
        /// </summary>
        IPduPath CreateOrGetIPduPath(PduValue pduValue, ComStackModuleType moduleType, IPduDirectionType direction)
        {
            List<IPduPath> iPduPathList;
            if (ecuConfiguration.IPduRoutingTable.IPduPathDictionary.TryGetValue(pduValue, out iPduPathList))
            {
                switch (direction)
                {
                    case IPduDirectionType.reception:
                        // look for a dedicated path for this DestModule
                        IPduPath dedicatedIPduPath = iPduPathList.FirstOrDefault(
                            path => path.SourceModule == ComStackModuleType.None || path.SourceModule == moduleType);
                        // if no dedicated path is available, create a new one
                        if (dedicatedIPduPath == null)
                        {
                            // For example, with one path whose source is LinTp and a FlexRay
                            // request, no path matches, so a copy with source FrTp is added and
                            // later receptions on FlexRay find it.
                            dedicatedIPduPath = (IPduPath) iPduPathList[0].DeepCopy();
                            dedicatedIPduPath.SourceModule = moduleType;
                            ecuConfiguration.IPduRoutingTable.AddIPduPath(dedicatedIPduPath);
                            iPduPathList.Add(dedicatedIPduPath);
                        }
                        return dedicatedIPduPath;

                    case IPduDirectionType.transmission:
                        // Transmission always shares the first, global path; an empty list is a
                        // plugin error.
                        IPduPath globalIPduPath = iPduPathList.FirstOrDefault();
                        if (globalIPduPath == null)
                        {
                            throw new DsIdBusIfPluginException("Global PDU does not exist.");
                        }
                        return globalIPduPath;
                    default:
                        // Only reception and transmission are accepted as direction.
                        throw new ArgumentOutOfRangeException("direction");
                }
            }
            return null;
        }

	    /// <summary>
	    /// Unlike the update entry point, no exception is caught here, no connection analysis is
	    /// run and no wrapper is set; only routing links are rebuilt.
	    /// </summary>
	    public static void UpdateIPduPathsAfterImport(EcuConfiguration ecuConfiguration, PluginMessageMode mode)
        {
            var plugin =
                new DsIdBusIfConfigPlugin(mode == PluginMessageMode.Interactive)
                    {
                        connectionAnalysisMethod = ConnectionAnalyzer.AnalyzeSystem,
                        ecu = ecuConfiguration.Owner as EcuInstanceValue,
                        ecuConfiguration = ecuConfiguration
                    };
            plugin.UpdateIPduPathsAfterImport();

        }

	    /// <summary>
	    /// For each DsIdBusIfPdu container with a direction parameter, the path is found through
	    /// the container's PDU reference and the container is linked as a destination or as the
	    /// source.
	    /// </summary>
	    void UpdateIPduPathsAfterImport()
        {
            ModuleConfiguration dsIdBusIfModuleConfiguration =
                ecuConfiguration.Modules.FirstOrDefault(m => m.DefinitionReference.EndsWith("/DsIdBusIf",
                                                                                        StringComparison.
                                                                                            InvariantCultureIgnoreCase));
            if (dsIdBusIfModuleConfiguration == null)
            {
                // Without a DsIdBusIf module there is nothing to link.
                return;
            }
            foreach (EcuConfigurationContainer ecuConfigurationContainer in dsIdBusIfModuleConfiguration.Container)
            {
                if (ecuConfigurationContainer.DefinitionReference.EndsWith("DsIdBusIfPdu", StringComparison.InvariantCulture))
                {
                    ParameterValue directionParameter =
                                        ecuConfigurationContainer.ParameterValues.FirstOrDefault(
                                            p => p.DefinitionReference.EndsWith("DsIdBusIfPduDirection", StringComparison.InvariantCulture));
                    if (directionParameter != null)
                    {
                        // Only "TX", in any case, counts as transmitting; every other direction
                        // value, not just "RX", is handled as reception.
                        bool isTransmitting = directionParameter.ValueString.Equals("TX", StringComparison.InvariantCultureIgnoreCase);
                        if (isTransmitting)
                        {
                            IPduPath iPduPath = GetIpduPath(ecuConfigurationContainer, IPduDirectionType.transmission);
                            if (iPduPath != null)
                            {
                                iPduPath.AddDestinationIPdu(ecuConfigurationContainer);
                            }
                        }
                        else
                        {
                            IPduPath iPduPath = GetIpduPath(ecuConfigurationContainer, IPduDirectionType.reception);
                            if (iPduPath != null)
                            {
                                iPduPath.SourceIPdu = ecuConfigurationContainer;
                            }
                        }
                    }
                }
            }            
        }

	    /// <summary>
	    /// Returns null when the PDU reference is missing or does not resolve to a target;
	    /// otherwise it returns the first path whose direction includes the flag and whose global
	    /// PDU has the same Id as the referenced target.
	    /// </summary>
	    IPduPath GetIpduPath(EcuConfigurationContainer pduContainer, IPduDirectionType direction)
        {
            ReferenceValue globalPduRef =
                pduContainer.ReferenceValues.FirstOrDefault(
                    r => r.DefinitionReference.EndsWith("DsIdBusIfPduReference", StringComparison.InvariantCulture));
            if (globalPduRef == null || globalPduRef.ValueReference == null ||
                globalPduRef.ValueReference.TargetObject == null)
            {
                return null;
            }
            return
                ecuConfiguration.IPduRoutingTable.IPduPaths.FirstOrDefault(
                    p =>
                    p.Direction.HasFlag(direction)
                    && p.GlobalPdu.Id ==
                    ((IEntityId) globalPduRef.ValueReference.TargetObject).Id);
        }
        #endregion 
    }
}
