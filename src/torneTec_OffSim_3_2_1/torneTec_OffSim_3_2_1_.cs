namespace torneTec.SystemDesk.Plugins.BasicSw.DsIdBusIfPlugin.torneTec_OffSim_3_2_1 
{
	using System.ComponentModel;
	using System.Collections.Generic;
	using torneTec.CmnEcuConfigBaseServices;
	
	
	/// <summary>
	/// Possible values for the transferred direction.
	/// </summary>
	[Description(@"The direction of the transferred PDU")]
	public enum EnumDsIdBusIfPduDirection {
		
		/// <summary>
		/// TX and RX are stored by numeric value in the configuration, so changing 0 or 1 would
		/// misread configurations that already exist.
		/// </summary>
		TX = 0,

		RX = 1,
	}


	/// <summary>
	/// Possible values for the simulated bus protocol.
	/// </summary>
	[Description(@"
                      The protocol which is simulated by this controller.

                                            Idealized: No specific protocol.
                      LIN:       Simulate a LIN bus using the idealized bus protocol.
                      FlexRay:   Simulate a FlexRay bus using the idealized bus protocol.
                    ")]
	public enum EnumDsIdBusIfSimulatedProtocol {
		
		/// <summary>
		/// These numeric values are persisted in the configuration. Idealized must stay 0, and LIN
		/// and FlexRay must keep 1 and 2 for existing data to load unchanged.
		/// </summary>
		Idealized = 0,

		/// <summary>
		/// LIN and FlexRay still run over the idealized bus protocol; the value only selects which
		/// bus is simulated, per the description.
		/// </summary>
		LIN = 1,

		/// <summary>
		/// Any new protocol needs a new value here and a matching line in both Description texts,
		/// which repeat the same list.
		/// </summary>
		FlexRay = 2,
	}

	
	/// <summary>
	/// Root structure for the configuration of the DSIDBUSIF.
	/// </summary>
	public interface IDsIdBusIf : IModule {

		/// <summary>
		/// Contains any information required about the simulated bus controller
		/// </summary>
		[Description(@"Contains any information required about the simulated bus controller")]
		IContainers<IDsIdBusIfIdealizedController> DsIdBusIfIdealizedController { get; }

		/// <summary>
		/// Contains information about a transferred protocol data unit.
		/// </summary>
		[Description(@"Contains information about a transferred protocol data unit.")]
		IContainers<IDsIdBusIfPdu> DsIdBusIfPdu { get; }

		/// <summary>
		/// Contains general configuration information.
		/// </summary>
		[Description(@"Contains general configuration information.")]
		IDsIdBusIfGeneral DsIdBusIfGeneral { get; }
	}
	
	
	/// <summary>
	/// General configuration for the whole bus interface
	/// </summary>
	public interface IDsIdBusIfGeneral : IModuleContainer {

		/// <summary>
		/// Enables or disables the support for the development error tracer BSW module (Det).
		/// </summary>
		[Description(@"Enables or disables the support for the development error tracer BSW module (Det).")]
		bool DsIdBusIfDevErrorDetect { get; set; }
	}
	
	
	/// <summary>
	/// Target specific ECU configuration container for the configuration of the simulated bus controller
	/// </summary>
	public interface IDsIdBusIfIdealizedController : IModuleContainer {

		/// <summary>
		/// The name of the physical channel the controller is connected to.
		/// </summary>
		[Description(@"The name of the physical channel the controller is connected to.")]
		string DsIdBusIfConnectedChannelName { get; set; }

		/// <summary>
		/// The speed of the physical channel the controller is connected to in bits per second.
		/// </summary>
		[Description(@"The speed of the physical channel the controller is connected to in bits per second.")]
		long DsIdBusIfConnectedChannelSpeed { get; set; }

		/// <summary>
		/// 
		///                       The protocol which is simulated by this controller.
		///
		///                                             Idealized: No specific protocol.
		///                       LIN:       Simulate a LIN bus using the idealized bus protocol.
		///                       FlexRay:   Simulate a FlexRay bus using the idealized bus protocol.
		///                     
		/// </summary>
		[Description(@"
                      The protocol which is simulated by this controller.

                                            Idealized: No specific protocol.
                      LIN:       Simulate a LIN bus using the idealized bus protocol.
                      FlexRay:   Simulate a FlexRay bus using the idealized bus protocol.
                    ")]
		EnumDsIdBusIfSimulatedProtocol DsIdBusIfSimulatedProtocol { get; set; }
	}
	
	
	/// <summary>
	/// Target specific ECU configuration container which contains the definition of a protocol data unit.
	/// </summary>
	public interface IDsIdBusIfPdu : IModuleContainer {

		/// <summary>
		/// The direction of the transferred PDU
		/// </summary>
		[Description(@"The direction of the transferred PDU")]
		EnumDsIdBusIfPduDirection DsIdBusIfPduDirection { get; set; }

		/// <summary>
		/// The handle id of the transferred PDU
		/// </summary>
		[Description(@"The handle id of the transferred PDU")]
		long DsIdBusIfPduHandleId { get; set; }

		/// <summary>
		/// The name of the transferred PDU in the target layer
		/// </summary>
		[Description(@"The name of the transferred PDU in the target layer")]
		string DsIdBusIfTargetPduName { get; set; }

		/// <summary>
		/// Reference to the global Pdu structure to allow harmonization of handle IDs in the COM-Stack.
		/// </summary>
		[Description(@"Reference to the global Pdu structure to allow harmonization of handle IDs in the COM-Stack.")]
		string DsIdBusIfPduReference { get; set; }

		/// <summary>
		/// Reference to the Controller which sends or receives this PDU
		/// </summary>
		[Description(@"Reference to the Controller which sends or receives this PDU")]
		IParameters<string> DsIdBusIfControllerReference { get; }
	}
}
