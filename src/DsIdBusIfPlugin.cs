using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Libraries.BSWPluginBase;
using torneTec.SystemDesk.Libraries.EcuConfigurationServices.WrapperEntityImportExport;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Internal;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Messages;
using torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_OffSim_3_2_1;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin
{
    /// <summary>
    ///     The plugin class that the host calls.
    /// </summary>
    public static class DsIdBusIfPlugin
    {
        /// <summary>
        ///     Updates the DsIdBusIf configuration of an ECU.
        /// </summary>
        /// <param name="ecuConfiguration"></param>
        /// <param name="dsIdBusIfConfiguration">The module configuration of the DsIdBusIf module</param>
        /// <param name="mode"></param>
        public static void Update(EcuConfiguration ecuConfiguration, ModuleConfiguration dsIdBusIfConfiguration, PluginMessageMode mode)
        {
            var messageWrapper = new MessageWrapper(mode == PluginMessageMode.Interactive);
            messageWrapper.Submit(new UpdateDsIdBusIfStartedInfoMessage(dsIdBusIfConfiguration));
            DsIdBusIfConfigPlugin.UpdateDsIdBusIfConfiguration(
                ecuConfiguration, EntityImport.Import<IDsIdBusIf>(dsIdBusIfConfiguration), mode);
            messageWrapper.Submit(new UpdateDsIdBusIfFinishedInfoMessage());
        }

        /// <summary>
        ///     Links the I-PDU paths to the DsIdBusIf PDUs after an ECU configuration was imported.
        /// </summary>
        /// <param name="ecuConfiguration"></param>
        /// <param name="mode"></param>
        public static void UpdateAfterImport(EcuConfiguration ecuConfiguration, PluginMessageMode mode)
        {
            DsIdBusIfConfigPlugin.UpdateIPduPathsAfterImport(ecuConfiguration, mode);
        }
    }
}
