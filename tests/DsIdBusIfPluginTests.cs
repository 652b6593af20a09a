/*
 * Tests that run DsIdBusIfPlugin.Update and UpdateAfterImport on ECU configurations assembled with
 * EcuBuilder, then check the DsIdBusIf containers, their parameters and references, and the
 * IPduRoutingTable paths those calls leave behind. Most tests build an ECU, run the EcuC step with
 * RunEcuC, call Update, and read the result through small lookup helpers that match definition
 * references by suffix. Console output is captured in a StringWriter from the constructor on, so
 * assertions can search the texts the plug-in writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Libraries.BSWPluginBase;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Example;
using Xunit;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Tests
{
    /// <summary>
    /// The plug-in as the host calls it; the messages are read from the stand-in's message output.
    /// </summary>
    public class DsIdBusIfPluginTests
    {
        /// <summary>
        /// Holds everything written to Console during one test; assertions search it with Contains,
        /// so message order is not checked.
        /// </summary>
        private readonly StringWriter messages = new StringWriter();

        public DsIdBusIfPluginTests()
        {
            // Console.SetOut is process-wide and must happen before any Update so that the
            // plug-in's messages land here; xUnit creates a new instance for each test, so each
            // test starts with an empty writer.
            Console.SetOut(messages);
        }

        /// <summary>
        /// An ECU with a LIN and a FlexRay connector, each sending and receiving one signal I-PDU.
        /// </summary>
        private static EcuBuilder LinAndFlexrayEcu(params string[] modules)
        {
            // The module names decide which module configurations exist, and the tests show this
            // matters: with Det present DsIdBusIfDevErrorDetect becomes "True", and without Com no
            // signal I-PDU gets a container.
            var builder = new EcuBuilder(modules);
            // The speed given here is what the tests later expect as
            // DsIdBusIfConnectedChannelSpeed, e.g. "19200" for the LIN controller.
            var lin = builder.Connector<LinCommunicationConnectorValue>("Lin", 19200);
            var flexray = builder.Connector<FlexrayCommunicationConnectorValue>("Flexray", 10000000);
            // The flag is false for a sent and true for a received PDU, as the expected "TX"/"RX"
            // directions show; frame order also sets container and handle id order, so the LIN
            // PDUs get handle id 0 and the FlexRay ones 1.
            builder.Frame<LinFrameTriggeringValue>(lin, false, builder.Pdu<SignalIPduValue>("LinTx"));
            builder.Frame<LinFrameTriggeringValue>(lin, true, builder.Pdu<SignalIPduValue>("LinRx"));
            builder.Frame<FlexrayFrameTriggeringValue>(flexray, false, builder.Pdu<SignalIPduValue>("FrTx"));
            builder.Frame<FlexrayFrameTriggeringValue>(flexray, true, builder.Pdu<SignalIPduValue>("FrRx"));
            return builder;
        }

        private static void Update(EcuBuilder builder)
        {
            // Passes the DsIdBusIf module configuration as the module to fill, with messages in
            // Interactive mode.
            DsIdBusIfPlugin.Update(builder.Configuration, builder.Module("DsIdBusIf"), PluginMessageMode.Interactive);
        }

        private static EcuConfigurationContainer Container(EcuBuilder builder, string name)
        {
            // Searches the containers of every module, so Com's PDU containers such as "LinTx" are
            // found too; Single fails the test on zero or duplicate names.
            return builder.Configuration.Modules.SelectMany(m => m.Container).Single(c => c.Name == name);
        }

        private static IEnumerable<string> Containers(EcuBuilder builder, string definition)
        {
            // Returns names in module order, and Assert.Equal on sequences compares order, so the
            // expected arrays also pin the order in which Update creates containers.
            return builder.Module("DsIdBusIf").Container.Where(c => c.DefinitionReference.EndsWith(definition)).Select(c => c.Name);
        }

        private static string Parameter(EcuConfigurationContainer container, string name)
        {
            // The "/" prefix keeps a parameter name from matching a longer name that merely ends
            // the same way; ValueString means numbers and booleans are compared as text such as
            // "19200" or "True".
            return container.ParameterValues.Single(p => p.DefinitionReference.EndsWith("/" + name)).ValueString;
        }

        private static IEnumerable<EcuConfigurationContainer> References(EcuConfigurationContainer container, string name)
        {
            // The cast throws InvalidCastException if a reference targets anything other than an
            // EcuConfigurationContainer.
            return container.ReferenceValues.Where(r => r.DefinitionReference.EndsWith("/" + name)).Select(r => (EcuConfigurationContainer)r.ValueReference.TargetObject);
        }

        private static IPduPath Path(EcuBuilder builder, string globalPdu)
        {
            // Single fails when several paths share a global PDU, so the shared-PDU test filters
            // with Where instead.
            return builder.Configuration.IPduRoutingTable.IPduPaths.Single(p => p.GlobalPdu.Name == globalPdu);
        }

        [Fact]
        public void UpdateFillsTheModuleAndLinksThePaths()
        {
            // Det is configured here, which is why DsIdBusIfDevErrorDetect is expected to be
            // "True" below.
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "Com", "Det", "DsIdBusIf");
            builder.RunEcuC();

            Update(builder);

            Assert.Equal(new[] { "LinControllerLinChannel", "FlexrayControllerFlexrayChannel" }, Containers(builder, "/DsIdBusIfIdealizedController"));
            EcuConfigurationContainer linController = Container(builder, "LinControllerLinChannel");
            Assert.Equal(new[] { "LinChannel", "19200", "LIN", "Lin controller" },
                new[] { Parameter(linController, "DsIdBusIfConnectedChannelName"), Parameter(linController, "DsIdBusIfConnectedChannelSpeed"),
                        Parameter(linController, "DsIdBusIfSimulatedProtocol"), linController.Description });
            // The protocol text differs per bus: "LIN" for the LIN controller, "FlexRay" for the
            // FlexRay one.
            Assert.Equal("FlexRay", Parameter(Container(builder, "FlexrayControllerFlexrayChannel"), "DsIdBusIfSimulatedProtocol"));

            // TX and RX handle ids are counted apart.
            Assert.Equal(new[] { "LinIfLinTx TX 0", "LinIfLinRx RX 0", "FrIfFrTx TX 1", "FrIfFrRx RX 1" },
                Containers(builder, "/DsIdBusIfPdu").Select(n => Container(builder, n))
                    .Select(c => c.Name + " " + Parameter(c, "DsIdBusIfPduDirection") + " " + Parameter(c, "DsIdBusIfPduHandleId")));
            EcuConfigurationContainer linTx = Container(builder, "LinIfLinTx");
            Assert.Equal(new[] { linController }, References(linTx, "DsIdBusIfControllerReference"));
            Assert.Equal(new[] { Container(builder, "LinTx") }, References(linTx, "DsIdBusIfPduReference"));
            // The target name prefix follows the direction: "PduRTx_" for a sent PDU, "PduRRx_"
            // for a received one, as frRx below shows.
            Assert.Equal("PduRTx_LinTx", Parameter(linTx, "DsIdBusIfTargetPduName"));
            EcuConfigurationContainer frRx = Container(builder, "FrIfFrRx");
            Assert.Equal("PduRRx_FrRx", Parameter(frRx, "DsIdBusIfTargetPduName"));
            Assert.Equal(new[] { Container(builder, "FlexrayControllerFlexrayChannel") }, References(frRx, "DsIdBusIfControllerReference"));
            Assert.Equal("True", Parameter(Container(builder, "DsIdBusIfGeneral"), "DsIdBusIfDevErrorDetect"));

            // Only the two bus kinds present are flagged, combined as a bitwise OR of LinTp and
            // FrTp.
            Assert.Equal(ComStackModuleType.LinTp | ComStackModuleType.FrTp, builder.Configuration.IPduRoutingTable.UsedModules);
            IPduPath linTxPath = Path(builder, "LinTx");
            // For a sent PDU the DsIdBusIf container becomes the path's destination; for a
            // received PDU it becomes the source, checked by reference with Assert.Same.
            Assert.Equal(IPduDirectionType.transmission, linTxPath.Direction);
            Assert.Equal(ComStackModuleType.LinTp, linTxPath.DestModules);
            Assert.Equal(new[] { linTx }, linTxPath.DestinationIPdus);
            IPduPath frRxPath = Path(builder, "FrRx");
            Assert.Equal(IPduDirectionType.reception, frRxPath.Direction);
            Assert.Equal(ComStackModuleType.FrTp, frRxPath.SourceModule);
            Assert.Same(frRx, frRxPath.SourceIPdu);

            // The messages are checked by key text followed by their arguments, here the module
            // name.
            Assert.Contains("UpdateDsIdBusIfStartedInfoMessage DsIdBusIf", messages.ToString());
            Assert.Contains("UpdateDsIdBusIfFinishedInfoMessage", messages.ToString());
        }

        [Fact]
        public void UpdateAfterImportLinksTheImportedPaths()
        {
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "Com", "DsIdBusIf");
            builder.RunEcuC();
            Update(builder);
            // UpdateAfterImport takes no module argument, yet must link paths to the containers
            // the earlier Update created.
            builder.Import();

            DsIdBusIfPlugin.UpdateAfterImport(builder.Configuration, PluginMessageMode.Interactive);

            Assert.Equal(new[] { Container(builder, "LinIfLinTx") }, Path(builder, "LinTx").DestinationIPdus);
            Assert.Same(Container(builder, "LinIfLinRx"), Path(builder, "LinRx").SourceIPdu);
        }

        [Theory]
        [InlineData("no EcuC module, with a path dictionary", "NoEcuCConfigurationErrorMessage")]
        [InlineData("no EcuC module, without a path dictionary", "NoEcuCConfigurationErrorMessage")]
        [InlineData("EcuC step not run", "EcuCPluginNotRunErrorMessage")]
        [InlineData("path without a global PDU", "EcuCPluginNotRunErrorMessage")]
        [InlineData("LIN frame with two PDUs", "OnlyOneIPduPerFrameAllowedErrorMessage LinTwoFrame")]
        public void UpdateReportsAnErrorAndLinksNothing(string fault, string message)
        {
            // The two "no EcuC" cases leave EcuC out of the module list; all others include it.
            EcuBuilder builder = LinAndFlexrayEcu(fault.StartsWith("no EcuC") ? new[] { "Com", "DsIdBusIf" } : new[] { "EcuC", "Com", "DsIdBusIf" });
            if (fault == "no EcuC module, with a path dictionary")
            {
                // Setting an empty dictionary covers the no-EcuC error along a second setup; both
                // variants must yield the same message.
                builder.Configuration.IPduRoutingTable.IPduPathDictionary = new Dictionary<PduValue, List<IPduPath>>();
            }
            if (fault == "LIN frame with two PDUs")
            {
                // Two PDUs in one LIN frame must be rejected, and the message names the frame
                // "LinTwoFrame".
                builder.Frame<LinFrameTriggeringValue>(builder.Ecu.Connectors[0], true, builder.Pdu<SignalIPduValue>("LinTwo"), builder.Pdu<SignalIPduValue>("LinThree"));
            }
            // RunEcuC runs only for the path and LIN cases; "EcuC step not run" deliberately skips
            // it to trigger EcuCPluginNotRunErrorMessage.
            if (fault.StartsWith("path") || fault.StartsWith("LIN"))
            {
                builder.RunEcuC();
            }
            if (fault == "path without a global PDU")
            {
                // Clearing a global PDU after the EcuC step is reported with the same message as
                // not running EcuC at all.
                Path(builder, "LinTx").GlobalPdu = null;
            }

            Update(builder);

            // Every error checked here carries the "Error 103-200-" prefix.
            Assert.Contains("Error 103-200-", messages.ToString());
            Assert.Contains(message, messages.ToString());
            // An error must leave the module empty and every path unlinked, with no partial
            // result.
            Assert.Empty(builder.Module("DsIdBusIf").Container);
            Assert.All(builder.Configuration.IPduRoutingTable.IPduPaths, p => Assert.True(p.SourceIPdu == null && !p.DestinationIPdus.Any()));
        }

        [Fact]
        public void PdusOfUnconfiguredModulesGetNoContainer()
        {
            // No Com, FrTp or Det: only the N-PDU on LIN, with LinTp configured, is included.
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "LinTp", "DsIdBusIf");
            // LinTp is configured, so this N-PDU is the one PDU kept; FrTp is not, so the FlexRay
            // N-PDU below gets no container.
            builder.Frame<LinFrameTriggeringValue>(builder.Ecu.Connectors[0], false, builder.Pdu<NPduValue>("LinTp"));
            builder.Frame<FlexrayFrameTriggeringValue>(builder.Ecu.Connectors[1], false, builder.Pdu<NPduValue>("FrTp"));
            builder.RunEcuC();

            Update(builder);

            Assert.Equal(new[] { "LinIfLinTp" }, Containers(builder, "/DsIdBusIfPdu"));
            // Without a Det module the general container reports "False".
            Assert.Equal("False", Parameter(Container(builder, "DsIdBusIfGeneral"), "DsIdBusIfDevErrorDetect"));
        }

        [Fact]
        public void CanConnectorsAndTriggeringsAreSkipped()
        {
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "Com", "DsIdBusIf");
            // A CAN connector gets no controller, and a CAN triggering placed on the LIN connector
            // gets no PDU container either.
            var can = builder.Connector<CanCommunicationConnectorValue>("Can", 500000);
            builder.Frame<CanFrameTriggeringValue>(can, false, builder.Pdu<SignalIPduValue>("CanTx"));
            builder.Frame<CanFrameTriggeringValue>(builder.Ecu.Connectors[0], false, builder.Pdu<SignalIPduValue>("CanOnLin"));
            builder.RunEcuC();

            Update(builder);

            // Only the LIN and FlexRay controllers exist despite the added CAN connector.
            Assert.Equal(2, Containers(builder, "/DsIdBusIfIdealizedController").Count());
            Assert.Equal(new[] { "LinIfLinTx", "LinIfLinRx", "FrIfFrTx", "FrIfFrRx" }, Containers(builder, "/DsIdBusIfPdu"));
        }

        [Fact]
        public void PduReceivedFromAnotherSourceModuleGetsItsOwnPath()
        {
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "Com", "DsIdBusIf");
            // The same PDU object is received over both buses.
            SignalIPduValue shared = builder.Pdu<SignalIPduValue>("Shared");
            builder.Frame<LinFrameTriggeringValue>(builder.Ecu.Connectors[0], true, shared);
            builder.Frame<FlexrayFrameTriggeringValue>(builder.Ecu.Connectors[1], true, shared);
            builder.RunEcuC();

            Update(builder);

            List<IPduPath> paths = builder.Configuration.IPduRoutingTable.IPduPaths.Where(p => p.GlobalPdu.Name == "Shared").ToList();
            // The dictionary entry for the shared PDU holds both paths in the same order as the
            // routing table.
            Assert.Equal(paths, builder.Configuration.IPduRoutingTable.IPduPathDictionary[shared]);
            // One path per source module, each linked to the container of its own bus.
            Assert.Equal(new[] { "LinTp LinIfShared", "FrTp FrIfShared" }, paths.Select(p => p.SourceModule + " " + p.SourceIPdu.Name));
        }

        [Fact]
        public void SecondUpdateWithoutClusterSpeedKeepsSpeedAndHandleIds()
        {
            EcuBuilder builder = LinAndFlexrayEcu("EcuC", "Com", "DsIdBusIf");
            builder.RunEcuC();
            Update(builder);
            // Pairs each PDU container name with its handle id so a reordering or renumbering
            // shows up.
            Func<string[]> handleIds = () => Containers(builder, "/DsIdBusIfPdu").Select(n => n + Parameter(Container(builder, n), "DsIdBusIfPduHandleId")).ToArray();
            string[] firstHandleIds = handleIds();
            ((CommunicationClusterValue)builder.Ecu.Connectors[0].Channel.Owner).Speed = null;

            // A second Update after the cluster speed is cleared must keep the earlier speed
            // "19200" and leave every handle id unchanged.
            Update(builder);

            Assert.Equal("19200", Parameter(Container(builder, "LinControllerLinChannel"), "DsIdBusIfConnectedChannelSpeed"));
            Assert.Equal(firstHandleIds, handleIds());
        }
    }
}
