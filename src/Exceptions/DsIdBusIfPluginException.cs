using torneTec.SystemDesk.Core.Exceptions;
using System;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Exceptions
{
    /// @addtogroup dsidbusifplugin
    /// @{
    /// <summary>
    /// Exception class.
    /// </summary>
    [Serializable]
    public class DsIdBusIfPluginException : BaseException
    {
        /// @copydoc torneTec::SystemDesk::Core::Exceptions::BaseException::BaseException(System::String)
        public DsIdBusIfPluginException(string message) : base(message)
        {
        }
    }
    /// @}
}
