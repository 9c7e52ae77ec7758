namespace Welririx.Inventory
{
	/// <summary>Transaction type codes, as stored in the transaction's TransType.</summary>
	public static class TransactionTypes
	{
		public const string Adjustment = "ADJ";
		public const string Receipt = "REC";
		public const string Assembly = "ASS";
		public const string Disassembly = "DIS";
		public const string Reservation = "RES";
		public const string Transfer = "TFR";
		public const string Issue = "ISS";
		public const string DirectIssue = "DIR";
		public const string CarryAdjust = "CAD";
		public const string ReturnFromIssue = "RFI";
		public const string ReturnToVendor = "RTV";
		public const string ReturnFromDelinquent = "RFD";
		public const string ReturnFromReservation = "RFR";
		public const string Revalue = "REV";
	}

	/// <summary>How a part is tracked; the applets name the same four states in several ways.</summary>
	public enum LotSerializeStatus
	{
		None = 0,
		none = None,
		NONE = None,
		ERROR = None,
		Serialized = 1,
		isSerialized = Serialized,
		JustSerialize = Serialized,
		BySerial = Serialized,
		SERIAL = Serialized,
		SerializedOnly = Serialized,
		SerializeRequired = Serialized,
		Lot = 2,
		isLotTracked = Lot,
		JustLot = Lot,
		ByLot = Lot,
		LOT = Lot,
		LotTrackedOnly = Lot,
		LotTrackRequired = Lot,
		SerializedLot = 3,
		SeriallLot = SerializedLot,
		isLotSerialized = SerializedLot,
		BothSerAndLotTracked = SerializedLot,
		BySerialAndLot = SerializedLot,
		SERIAL_LOT = SerializedLot,
		SerializedLotTracked = SerializedLot,
		SerializeRequired_and_LotTrackRequired = SerializedLot,
	}

	/// <summary>Privilege ids of the transactions module, checked with CurrentUser.HasAccess(int).</summary>
	public enum TransactionSecurityPrivileges
	{
		TransactionsGenerateLines4SerializedLotTracked = 35761,
	}

	/// <summary>Class names of the applets other modules provide for common lookups.</summary>
	public static class ApplicationControl
	{
		public static class PartPopup
		{
			public const string ControllerClassName = "Welririx.Inventory.Setup.PartPopupApplet";
		}

		public static class StockAreaPopup
		{
			public const string ControllerClassName = "Welririx.Inventory.Setup.StockAreaPopupApplet";
		}
	}
}
