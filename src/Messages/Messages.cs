using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Core.Messages;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EcuConfigurations;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Messages
{
    #region --- Infos --- 

    /// <summary>
    /// Message indicating that the DsIdBusIf plugin update has finished
    /// </summary>
    public class UpdateDsIdBusIfFinishedInfoMessage : InfoMessage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateDsIdBusIfFinishedInfoMessage()
        {
            // MainModuleNumber, SubModuleNumber and MessageCode together identify this message, so
            // each message class in this plugin keeps a distinct MessageCode.
            ModuleName = "DsIdBusIfPlugin";
            MainModuleNumber = 103;
            SubModuleNumber = 200;
            DialogFormat = DialogFormat.ToString;
            MessageCode = 1001;
        }
    }

    /// <summary>
    /// Message indicating that the DsIdBusIf plugin update has started
    /// </summary>
    public class UpdateDsIdBusIfStartedInfoMessage : InfoMessage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsIdBusIfConfiguration">Reference object used in the info message</param>
        public UpdateDsIdBusIfStartedInfoMessage(ModuleConfiguration dsIdBusIfConfiguration)
        {
            ModuleName = "DsIdBusIfPlugin";
            MainModuleNumber = 103;
            SubModuleNumber = 160;
            // RichText is used here rather than ToString because the parameter added below carries
            // a link to the configuration entity.
            DialogFormat = DialogFormat.RichText;
            MessageCode = 1000;

            // The link is encoded with the key "entity" and the configuration object, then
            // attached under the configuration name as display text. A null configuration fails
            // when its Name is read.
            string link = MessageForwarder.EncodeParameterLinkInfo("entity", dsIdBusIfConfiguration);
            AddParameter(dsIdBusIfConfiguration.Name, link);
        }
    }

    #endregion

    #region --- Errors

    /// <summary>
    /// Message indicating that the DsIdBusIf plugin requires an ecu configuration of the serivce provider's technical realization.
    /// </summary>
    public class NoEcuCConfigurationErrorMessage : ErrorMessage
    {
        public NoEcuCConfigurationErrorMessage()
        {
            ModuleName = "DsIdBusIfPlugin";
            MainModuleNumber = 103;
            SubModuleNumber = 200;
            DialogFormat = DialogFormat.ToString;
            // MessageCode 1003 sits between the frame error (1002) and the EcuC error (1004);
            // reusing a code would make two messages indistinguishable.
            MessageCode = 1003;
        }
    }

    /// <summary>
    /// Message indicating that the EcuC plugin was not run. 
    /// </summary>
    public class EcuCPluginNotRunErrorMessage : ErrorMessage
    {
        public EcuCPluginNotRunErrorMessage()
        {
            ModuleName = "DsIdBusIfPlugin";
            MainModuleNumber = 103;
            SubModuleNumber = 200;
            DialogFormat = DialogFormat.ToString;
            MessageCode = 1004;
        }
    }

    /// <summary>
    /// Message indicating that the DsIdBusIf plugin only supports one Pdu per Frame.
    /// </summary>
    public class OnlyOneIPduPerFrameAllowedErrorMessage : ErrorMessage
    {
        public OnlyOneIPduPerFrameAllowedErrorMessage(FrameValue frame)
        {
            ModuleName = "DsIdBusIfPlugin";
            MainModuleNumber = 103;
            SubModuleNumber = 200;
            DialogFormat = DialogFormat.ToString;
            MessageCode = 1002;

            // The offending frame is linked as an entity so the message can point the user to it;
            // frame must not be null because its Name is read.
            var link = MessageForwarder.EncodeParameterLinkInfo("entity", frame);
            AddParameter(frame.Name, link);
        }
    }

    #endregion
}
