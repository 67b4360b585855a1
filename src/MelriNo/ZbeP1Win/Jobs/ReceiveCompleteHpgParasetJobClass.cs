/*
 * Reads one HPG paraset chosen by number. It first reads the paraset information. Only if the
 * paraset is occupied does it build a configurable device, fill it with section data and texts,
 * and update its internal data. The device type comes from the supported-device manager by
 * material and group number. When that lookup fails, an unknown-family description is built from
 * the paraset's own section IDs.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
  /// Liest den gesamten HPG-Paraset-Inhalt.
	/// </summary>
	public class ReceiveCompleteHpgParasetJobClass : MultiJobClass
	{
    private SupportedDeviceManagerClass supportedDeviceManager;

    private HpgParasetClass hpgParaset;
		private ConfigurableDeviceClass configurableDevice;

		public ReceiveCompleteHpgParasetJobClass(DeviceClass device, byte parasetNumber, SupportedDeviceManagerClass supportedDeviceManager) : base(device)
		{
      hpgParaset = new HpgParasetClass(parasetNumber);
      this.supportedDeviceManager = supportedDeviceManager;
		}

    /// <summary>
    /// Filled by the information job during ExecuteEmbeddedBp.
    /// </summary>
    public HpgParasetClass HpgParaset { get { return hpgParaset; } }
		/// <summary>
		/// Stays null until ExecuteEmbeddedBp has run on an occupied paraset.
		/// </summary>
		public ConfigurableDeviceClass ConfigurableDevice { get { return configurableDevice; } }

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      // Materialnummer, Typkennung auslesen; falls der Paraset belegt ist, Sectioninformationen in einer Liste ablegen
			embeddedJob = new ReceiveHpgParasetInformationsJobClass(device, hpgParaset);
		  embeddedJob.ExecuteEmbeddedBp(connection);

      // An empty paraset ends the job after the information read and leaves ConfigurableDevice
      // null.
      if (hpgParaset.ParasetExists)
      {
      	DeviceInformationClass deviceInformation = supportedDeviceManager.GetDeviceInformation(hpgParaset.MaterialNumber, hpgParaset.GroupNumber);
      	if (deviceInformation == null)
        {
          // falls der Typ unbekannt ist, dann muss er hier erstmal aus den Sections erzeugt werden!
          int[] sectionIdArray = new int[hpgParaset.SectionIds.Count];
          // The section IDs are copied into an array for the fallback description.
          hpgParaset.SectionIds.CopyTo(sectionIdArray, 0);
          AdditionalInformationClass hpgConfigurableDeviceInformation = new AdditionalInformationClass(
            HpgConfigurableDeviceFamilyEnum.Unknown, hpgParaset.GroupNumber, sectionIdArray);

      		configurableDevice = new ConfigurableDeviceClass(supportedDeviceManager,
      			new DeviceInformationClass(DeviceKindEnum.UnknownHpgConfigurableDevice, hpgParaset.MaterialNumber, "",
                           hpgConfigurableDeviceInformation), false, "");
        }
		    else
        {
		    	configurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, deviceInformation, false, "");
        }

        // Paraset - Sectioninformationen auslesen und Text-Menutabelle füllen
        embeddedJob = new ReceiveHpgSectionDataJobClass(device, configurableDevice);
        // Section data is read before the texts. Both jobs write into the device created just
        // above.
        embeddedJob.ExecuteEmbeddedBp(connection);

        // Paraset-Texte auslesen
        embeddedJob = new ReceiveHpgParasetTextsJobClass(device, configurableDevice);
		    embeddedJob.ExecuteEmbeddedBp(connection);

        configurableDevice.UpdateInternalData();
      }
	  }
	}
}
