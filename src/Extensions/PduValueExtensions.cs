using torneTec.SystemDesk.Entities.Communication;

namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.Extensions
{
    /// <summary>
    /// Extensions of the PDUs.
    /// </summary>
    public static class PduValueExtensions
    {
        /// <summary>
        /// The name of the PDU in the PDU router.
        /// </summary>
        /// <param name="pduValue">The PDU</param>
        /// <param name="received">true for a received PDU, false for a transmitted one</param>
        public static string GetPduRPduName(this PduValue pduValue, bool received)
        {
            return (received ? "PduRRx_" : "PduRTx_") + pduValue.Name;
        }
    }
}
