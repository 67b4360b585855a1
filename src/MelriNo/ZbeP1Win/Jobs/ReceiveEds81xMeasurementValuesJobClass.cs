using System.IO;

using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class ReceiveEds81xMeasurementValuesJobClass : MultiJobClass
	{
    private MeasurementDataClass measurementData;
    protected bool signalError;

    public ReceiveEds81xMeasurementValuesJobClass(DeviceClass device, MeasurementDataClass measurementData) : base(device)
    {
      this.measurementData = measurementData;
    }

    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      // The initial value is always overwritten by the first connection state read.
      signalError = true;

      embeddedJob = new ReceiveConnectionStateJobClass(device);
      embeddedJob.ExecuteEmbeddedBp(connection);
      // Captures the PD state before the parameter read.
      signalError = (embeddedJob as ReceiveConnectionStateJobClass).State.PdInvalid;
      
      embeddedJob = new ReceiveIoLinkParameterJobClass(device, 0x60, 0);
      embeddedJob.ExecuteEmbeddedBp(connection);
      MemoryStream stream = new MemoryStream((embeddedJob as ReceiveIoLinkParameterJobClass).ReceivedData);

      // falls die Kommunikation aufgrund einer fehlenden ank. PD-Daten nicht zustande kommt, so kommt dennoch die Reception ERROR und somit ist der device-State nicht aktuell
			// Anschliessender Job soll jedoch entscheiden ob weitere Signalvalidität vorhanden ist
      embeddedJob = new ReceiveConnectionStateJobClass(device);
      embeddedJob.ExecuteEmbeddedBp(connection);
      // ORed so that PD data that is invalid at either check marks the values as erroneous.
      signalError = signalError || (embeddedJob as ReceiveConnectionStateJobClass).State.PdInvalid;
      
      BufferReaderClass reader =  new BufferReaderClass(stream);

      // The buffer is parsed only after both state checks, so the error flag covers the whole
      // read.
      measurementData.ReadFromIoLinkBuffer(reader, signalError);
    }
	}
}
