namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_Sim_3_2_1 
{
	using System.ComponentModel;
	using System.Collections.Generic;
	using torneTec.CmnEcuConfigBaseServices;
	
	
	/// <summary>
	/// ECU configuration of the module EcuC.
	/// </summary>
	[DefinitionRefAttribute("/torneTec_Sim/EcuC")]
	public interface IEcuC : IModule {

		/// <summary>
		/// Collection of all Pdu objects flowing through the Com-Stack.
		/// </summary>
		[Description(@"Collection of all Pdu objects flowing through the Com-Stack.")]
		IContainers<IPduCollection> PduCollection { get; }
	}
	
	
	/// <summary>
	/// ECU configuration module container for the definition of a Pdu.
	/// </summary>
	public interface IPdu : IModuleContainer {

		/// <summary>
		/// Length in bits of the Pdu.
		/// </summary>
		[Description(@"Length in bits of the Pdu.")]
		long PduLength { get; set; }

		/// <summary>
		/// Optional reference to the PduToFrameMapping from the SystemTemplate which this Pdu represents.
		/// </summary>
		[Description(@"Optional reference to the PduToFrameMapping from the SystemTemplate which this Pdu represents.")]
		string SysTPduToFrameMappingRef { get; set; }
	}
	
	
	/// <summary>
	/// Entry point for PDU configuration parameters from the Systemtemplate to the Com-Stack
	/// </summary>
	public interface IPduCollection : IModuleContainer {

		/// <summary>
		/// 
		///                                             One Pdu flowing through the COM-Stack.
		///                                             This Pdu is used by all Com-Stack modules to aggree on referencing the same Pdu.
		///                                         
		/// </summary>
		[Description(@"
                                            One Pdu flowing through the COM-Stack.
                                            This Pdu is used by all Com-Stack modules to aggree on referencing the same Pdu.
                                        ")]
		IContainers<IPdu> Pdu { get; }
	}
}
