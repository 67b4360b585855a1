namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Device classes of the signature (DeviceClass.ClassNumber).
	/// 4: ConnectHpgConfigurableDeviceJobClass requires 0x04 of the adapter (else ErrorNoZbeP1).
	/// 5: the configuration dialogs take the HPG paraset path for class 5.
	/// 3: any class but 2 (MC01 smart sensor), 4 and 5 would do; none is fixed by the code.
	/// </summary>
	public enum DeviceClassEnum
	{
		/// <summary>
		/// These values are compared with the signature's class number, so renumbering one changes
		/// which path a device of that class takes.
		/// </summary>
		HpgConfigurableDevice=3,
		HpgAdapter=4,
		Hpg3000=5
	}
}
