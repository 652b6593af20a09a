/*
 * Builds a sample ECU, runs the DsIdBusIf plug-in on it and prints the result. The builder adds
 * three connectors and six PDUs in frames, and then runs the EcuC step, which gives each PDU a Pdu
 * container and one I-PDU path. Update fills the DsIdBusIf module, which is printed along with the
 * routing table. Import then puts in a table of copied paths, and the table is printed again after
 * UpdateAfterImport.
 */
using System;
using System.Linq;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Libraries.BSWPluginBase;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Example;

// The host's part: build an ECU, call the plug-in and print what came back.
var builder = new EcuBuilder("EcuC", "Com", "Det", "LinTp", "DsIdBusIf");
var lin = builder.Connector<LinCommunicationConnectorValue>("Lin", 19200);
var flexray = builder.Connector<FlexrayCommunicationConnectorValue>("Flexray", null);
var can = builder.Connector<CanCommunicationConnectorValue>("Can", 500000);
// Each call puts one frame on port 0 of the connector: the outgoing port when the flag is false,
// the incoming one when it is true. The frame is named after its first PDU, here LinTxPduFrame.
builder.Frame<LinFrameTriggeringValue>(lin, false, builder.Pdu<SignalIPduValue>("LinTxPdu"));
builder.Frame<LinFrameTriggeringValue>(lin, true, builder.Pdu<SignalIPduValue>("LinRxPdu"));
builder.Frame<LinFrameTriggeringValue>(lin, true, builder.Pdu<NPduValue>("LinTpRxPdu"));
builder.Frame<FlexrayFrameTriggeringValue>(flexray, false, builder.Pdu<SignalIPduValue>("FrTxPdu"));
builder.Frame<FlexrayFrameTriggeringValue>(flexray, true, builder.Pdu<SignalIPduValue>("FrRxPdu"));
builder.Frame<CanFrameTriggeringValue>(can, false, builder.Pdu<SignalIPduValue>("CanTxPdu"));
// RunEcuC reads builder.Pdus as they stand, so every Pdu call must come before it.
builder.RunEcuC();

ModuleConfiguration dsIdBusIf = builder.Module("DsIdBusIf");
DsIdBusIfPlugin.Update(builder.Configuration, dsIdBusIf, PluginMessageMode.Interactive);
Console.WriteLine();
Console.WriteLine("DsIdBusIf module " + dsIdBusIf.QualifiedName);
foreach (EcuConfigurationContainer container in dsIdBusIf.Container)
{
    Console.WriteLine("  " + container.Name + (container.Description == null ? "" : " (" + container.Description + ")"));
    foreach (var parameter in container.ParameterValues)
    {
        Console.WriteLine("    " + parameter.DefinitionReference.Split('/').Last() + " = " + parameter.ValueString);
    }
    foreach (var reference in container.ReferenceValues)
    {
        Console.WriteLine("    " + reference.DefinitionReference.Split('/').Last() + " -> " + reference.ValueReference.TargetObject?.QualifiedName);
    }
}
PrintPaths("I-PDU paths after the update");

// The copied paths keep GlobalPdu, Direction and both module sets, but they have no source or
// destination PDUs, and the new table has no path dictionary.
builder.Import();
DsIdBusIfPlugin.UpdateAfterImport(builder.Configuration, PluginMessageMode.Interactive);
PrintPaths("I-PDU paths after the re-link of an imported configuration");

// Reads the routing table at each call, so after Import it prints the new table; a null SourceIPdu
// prints as an empty name.
void PrintPaths(string title)
{
    Console.WriteLine();
    Console.WriteLine(title + " (used modules: " + builder.Configuration.IPduRoutingTable.UsedModules + ")");
    foreach (IPduPath path in builder.Configuration.IPduRoutingTable.IPduPaths)
    {
        Console.WriteLine("  " + path.GlobalPdu.Name + ": direction " + path.Direction + ", source " + path.SourceModule + " " + path.SourceIPdu?.Name
            + ", destinations " + path.DestModules + " " + string.Join(" ", path.DestinationIPdus.Select(d => d.Name)));
    }
}
