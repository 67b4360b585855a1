/*
 * Connects a serial port to a sensor through a chain of stages and publishes the outcome through
 * ConnectionState, ConfigurableDevice and Eds4kDevice. The stages are: open the port, check that
 * an HPG adapter answers, probe for an I2C device, try Io-Link, then fall back to the DRANEREL
 * protocol. Each stage builds and executes a job against one shared DeviceClass, whose connection
 * wraps the same SerialPortClass this handler opens and closes. Connect runs on a
 * BackgroundWorker: it stores the worker so every private step can report progress, and it polls
 * CancellationPending between stages to skip to the end. Disconnect leaves pass-through, resets
 * the Io-Link line and only then closes the port and stops its launcher.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Io;
using MelriNo.Ports;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.ZbeP1Win.Properties;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// Holds one DeviceClass for its whole life; ConnectionState and Eds4kDevice are written only
    /// by Connect, Disconnect and the private steps they call, while ConfigurableDevice may also be
    /// set by other code in the same assembly.
    /// </summary>
    public class ConnectionHandlerClass
    {
        /// <summary>
        /// Reset to OpenPort at the start of each Connect; each stage block runs only when the
        /// field equals that stage and then moves it on or to Finished, so setting Finished skips
        /// every later block.
        /// </summary>
        private InternalStateEnum internalState; // [V0.01.005] Hier wird der Zustand des Verbindungsfragments gehalten und während der Connect Methode verwaltet

        /// <summary>
        /// Created once in the constructor and not recreated by Connect or Disconnect; jobs read
        /// and write its ClassNumber, Id, SerialNumber and HpgManager data.
        /// </summary>
        private DeviceClass device;

        /// <summary>
        /// Enumerator defining the connection states
        /// </summary>
        public enum ConnectionStateEnum
        {
            /// <summary>
            /// Not connected with any device
            /// </summary>
            NotConnected = 0,

            /// <summary>
            /// Connection could not built up
            /// </summary>
            Error = 1,

            /// <summary>
            /// Connected with HPG configurable device
            /// </summary>
            HpgConfigurableDeviceMode = 2,

            /// <summary>
            /// Connected with HPG3000
            /// </summary>
            HpgDirectMode = 3,

            /// <summary>
            /// Connected in Io-Link only mode
            /// </summary>
            IoLinkOnlyMode = 4,

            /// <summary>
            /// Connected in I2C mode
            /// </summary>
            I2cMode = 5,
        }

        /// <summary>
        /// Enumerator defining the steps to build up a connection
        /// </summary>
        private enum InternalStateEnum
        {
            /// <summary>
            /// Entry stage, set at the top of each Connect.
            /// </summary>
            OpenPort = 0,
            /// <summary>
            /// Reached only in the full Connect, right after the port opened.
            /// </summary>
            CheckMasterDevice = 1,
            /// <summary>
            /// Entered only after the I2C probe failed.
            /// </summary>
            ConnectIoLink = 2,
            /// <summary>
            /// Reached straight after opening the port when useZbeP1 is false; otherwise after the
            /// Io-Link stage, unless that stage ended in IoLinkOnlyMode or failed.
            /// </summary>
            ConnectDranerel = 3,
            /// <summary>
            /// Entered after the adapter check passed; a successful probe ends in I2cMode.
            /// </summary>
            CheckI2cDevice = 4,
            /// <summary>
            /// Terminal stage; once it is set, no later stage block runs.
            /// </summary>
            Finished = 5
        }

        /// <summary>
        /// Opened by Connect and closed by Disconnect or by a failed or cancelled Connect; the same
        /// instance is handed to the device's BpConnectionClass, so all jobs talk through it.
        /// </summary>
        private readonly SerialPortClass port;

        /// <summary>
        /// Looks up device information by material number and is passed into every
        /// ConfigurableDeviceClass and Eds4kDeviceClass created here.
        /// </summary>
        private readonly SupportedDeviceManagerClass supportedDeviceManager;

        /// <summary>
        /// Precondition: Connect must have stored the worker before any private step runs, because
        /// each step reports progress through it.
        /// </summary>
        private BackgroundWorker bgWorker;

        /// <summary>
        /// Gets the EDS4K device when connected in Lon mode
        /// </summary>
        public Eds4kDeviceClass Eds4kDevice { get; private set; } //< Gets the EDS4K device when connected in Lon mode

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        public ConnectionStateEnum ConnectionState { get; private set; } //< Gets the connection state.

        /// <summary>
        /// Gets the configurable device, when connected.
        /// </summary>
        public ConfigurableDeviceClass ConfigurableDevice { get; internal set; } //< Gets the configurable device, when connected.

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionHandlerClass"/> class.
        /// </summary>
        public ConnectionHandlerClass(SupportedDeviceManagerClass supportedDeviceManager, SerialPortClass port)
        {
            // The device's connection is built on the same port object that this handler opens, so
            // the jobs can communicate once Connect has opened the port.
            device = new DeviceClass();
            device.HpgManager = new HpgManagerClass();
            device.Connection = new BpConnectionClass(port);

            this.port = port;
            this.supportedDeviceManager = supportedDeviceManager;

            // Stays NotConnected until a Connect succeeds.
            ConnectionState = ConnectionStateEnum.NotConnected;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public DeviceClass Device { get { return device; } }

        /// <summary>
        /// Performs a disconnection from the connected device.
        /// </summary>
        public void Disconnect()
        {
            // The teardown jobs need an open port, so they run only then; the state falls back to
            // NotConnected in every case.
            if (port.IsOpen)
            {
                device.Connection.Tracer.Trace("Exit pass through mode");

                // Exit pass-through mode
                var jobExitPassThroughMode = new ExitPassThroughModeJobClass(device);
                // The result is ignored, so teardown continues even when the adapter does not
                // answer.
                jobExitPassThroughMode.Execute();

                // Drives the Io-Link line low (see ResetConnection) while the port can still carry
                // the request.
                ResetConnection();

                port.Close();
                // The launcher is stopped after Close, the reverse of Connect, which starts it
                // only after the port opened.
                port.Launcher.Stop();
            }

            ConnectionState = ConnectionStateEnum.NotConnected;
        }

        /// <summary>
        /// Performs a connect
        /// </summary>
        /// <param name="portSettings">Settings of communication port.</param>
        /// <param name="bgWorker">The running background worker.</param>
        /// <param name="useZbeP1">For debugging, transmits only via port without connecting to ZBE P1</param>
        /// <returns></returns>
        public ResultClass Connect(PortSettingsClass portSettings, BackgroundWorker bgWorker, bool useZbeP1)
        {
            //Debugging for help when taunag Lon module
            if (!useZbeP1)
            {
                // With useZbeP1 false, this path skips the adapter check, the I2C probe and
                // Io-Link, and goes from the open port straight to HandleDranerelConnection(true).
                // With true, the call falls through to the full two-argument Connect at the end.
                this.bgWorker = bgWorker;

                // Start connecting procedure
                bgWorker.ReportProgress(0, Texts.ChBeginConnecting);

                internalState = InternalStateEnum.OpenPort;

                ConnectionState = ConnectionStateEnum.NotConnected;
                // ResultClass is assigned from bool and used as a condition; true here means no
                // stage has failed yet.
                ResultClass result = true;

                // Open port
                if (internalState == InternalStateEnum.OpenPort)
                {
                    try
                    {
                        // An exception from Open becomes a failed result that carries the
                        // exception, so an open failure is reported through the return value, not
                        // thrown.
                        result = port.Open(portSettings);
                    }
                    catch (Exception e)
                    {
                        result = new ResultClass(Texts.ChErrorOpenPort, e);
                    }

                    // Both checks must pass; a successful result with a closed port still counts
                    // as failure and gets the open-port error text.
                    if (result && port.IsOpen)
                    {
                        port.Launcher.Start();
                        // This path skips straight to the DRANEREL stage.
                        internalState = InternalStateEnum.ConnectDranerel;
                    }
                    else
                    {
                        if (result)
                        {
                            result.ErrorMessage = Texts.ChErrorOpenPort;
                        }

                        internalState = InternalStateEnum.Finished;
                    }
                }

                // A cancellation requested while the port was opening stops here, before any
                // protocol traffic.
                if (bgWorker.CancellationPending)
                {
                    ConnectionState = ConnectionStateEnum.NotConnected;
                    internalState = InternalStateEnum.Finished;
                }

                // connect DRANEREL
                if (internalState == InternalStateEnum.ConnectDranerel)
                {
                    // true selects direct mode: no switch to the DRANEREL channel and no
                    // pass-through are attempted before identification.
                    result = HandleDranerelConnection(true);
                    internalState = InternalStateEnum.Finished;
                    if (result)
                    {
                        // HandleDranerelConnection sets HpgDirectMode only for
                        // DeviceClassEnum.Hpg3000. That case gets a ConfigurableDevice with null
                        // information and an empty id. Any other success already created its
                        // ConfigurableDevice inside HandleDranerelConnection.
                        if (ConnectionState == ConnectionStateEnum.HpgDirectMode)
                        {
                            ConnectionState = ConnectionStateEnum.HpgDirectMode;
                            ConfigurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, null, false, "");
                        }
                        else
                        {
                            ConnectionState = ConnectionStateEnum.HpgConfigurableDeviceMode;
                        }
                    }
                }

                // A failed result always ends as Error, even after a cancellation had set
                // NotConnected.
                if (!result)
                {
                    ConnectionState = ConnectionStateEnum.Error;
                }

                // On success the worker reports 100 and waits 500 ms; on error or cancellation the
                // port is closed again.
                if (!bgWorker.CancellationPending && ConnectionState != ConnectionStateEnum.Error)
                {
                    bgWorker.ReportProgress(100);
                    Thread.Sleep(500);
                }
                else
                {
                    port.Close();
                }

                return result;
            }

            return Connect(portSettings, bgWorker);
        }

        /// <summary>
        /// Performs a comprehensive connect with detection of the connecting device as exact as possible.
        /// </summary>
        /// <param name="portSettings">Settings of communication port.</param>
        /// <param name="bgWorker">The running background worker.</param>
        /// <returns></returns>
        public ResultClass Connect(PortSettingsClass portSettings, BackgroundWorker bgWorker)
        {
            // Stored so that each private step below can report progress through it.
            this.bgWorker = bgWorker;

            // Start connecting procedure
            bgWorker.ReportProgress(0, Texts.ChBeginConnecting);

            internalState = InternalStateEnum.OpenPort;

            ConnectionState = ConnectionStateEnum.NotConnected;
            ResultClass result = true;

            // Open port
            if (internalState == InternalStateEnum.OpenPort)
            {
                try
                {
                    result = port.Open(portSettings);
                }
                catch (Exception e)
                {
                    result = new ResultClass(Texts.ChErrorOpenPort, e);
                }

                if (result && port.IsOpen)
                {
                    port.Launcher.Start();
                    // In this path the next stage is the adapter check.
                    internalState = InternalStateEnum.CheckMasterDevice;
                }
                else
                {
                    if (result)
                    {
                        result.ErrorMessage = Texts.ChErrorOpenPort;
                    }

                    internalState = InternalStateEnum.Finished;
                }
            }

            // Cancellation is polled only between stages, so a running stage always finishes
            // first; each poll that sees it forces Finished.
            if (bgWorker.CancellationPending)
            {
                ConnectionState = ConnectionStateEnum.NotConnected;
                internalState = InternalStateEnum.Finished;
            }

            // check master device
            if (internalState == InternalStateEnum.CheckMasterDevice)
            {
                // Fails when the adapter does not answer or reports a class other than HpgAdapter,
                // which ends the connect with Error.
                result = CheckMasterDevice();
                internalState = InternalStateEnum.Finished;
                if (result)
                {
                    internalState = InternalStateEnum.CheckI2cDevice;
                }
            }

            if (bgWorker.CancellationPending)
            {
                ConnectionState = ConnectionStateEnum.NotConnected;
                internalState = InternalStateEnum.Finished;
            }

            if (internalState == InternalStateEnum.CheckI2cDevice)
            {
                // A successful probe ends the sequence in I2cMode with Eds4kDevice set. A failed
                // probe is not treated as an error here: its result is replaced by the Io-Link
                // stage's result.
                result = CheckI2cDevice();

                if (result)
                {
                    ConnectionState = ConnectionStateEnum.I2cMode;
                    internalState = InternalStateEnum.Finished;
                }
                else
                {
                    internalState = InternalStateEnum.ConnectIoLink;
                }
            }

            if (bgWorker.CancellationPending)
            {
                ConnectionState = ConnectionStateEnum.NotConnected;
                internalState = InternalStateEnum.Finished;
            }

            if (internalState == InternalStateEnum.ConnectIoLink)
            {
                // Success comes in two shapes: IoLinkOnlyMode when an Eds81x device answered over
                // Io-Link, or ConnectionState left as it was, meaning DRANEREL should be tried. A
                // false result ends here with Error.
                result = HandleIoLinkConnection();
                internalState = InternalStateEnum.Finished;
                if (result)
                {
                    // Only IoLinkOnlyMode finishes at this point; any other state after success
                    // goes on to DRANEREL.
                    if (ConnectionState == ConnectionStateEnum.IoLinkOnlyMode)
                    {
                        internalState = InternalStateEnum.Finished;
                    }
                    else if (ConnectionState == ConnectionStateEnum.Error)
                    {
                        internalState = InternalStateEnum.ConnectDranerel;
                    }
                    else
                    {
                        internalState = InternalStateEnum.ConnectDranerel;
                    }
                }
            }

            if (bgWorker.CancellationPending)
            {
                ConnectionState = ConnectionStateEnum.NotConnected;
                internalState = InternalStateEnum.Finished;
            }
            else
            {
                // Pauses 500 ms before the DRANEREL stage, but not when cancelled.
                Thread.Sleep(500);
            }

            // connect DRANEREL
            if (internalState == InternalStateEnum.ConnectDranerel)
            {
                // false selects full mode: the adapter is switched to the DRANEREL channel and
                // into pass-through before the sensor is identified.
                result = HandleDranerelConnection(false);
                internalState = InternalStateEnum.Finished;
                if (result)
                {
                    if (ConnectionState == ConnectionStateEnum.HpgDirectMode)
                    {
                        ConnectionState = ConnectionStateEnum.HpgDirectMode;
                        ConfigurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, null, false, "");
                    }
                    else
                    {
                        ConnectionState = ConnectionStateEnum.HpgConfigurableDeviceMode;
                    }
                }
            }

            if (!result)
            {
                ConnectionState = ConnectionStateEnum.Error;
            }

            if (!bgWorker.CancellationPending && ConnectionState != ConnectionStateEnum.Error)
            {
                bgWorker.ReportProgress(100);
                Thread.Sleep(500);
            }
            else
            {
                // Close errors are swallowed, so the caller sees the stage's result rather than a
                // closing exception.
                try
                {
                    port.Close();
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether I2C device is connected and switch into I2C mode if so.
        /// </summary>
        /// <returns></returns>
        private ResultClass CheckI2cDevice()
        {
            // Progress values rise across the stages, from 5 up to 95, before Connect reports 100.
            bgWorker.ReportProgress(10, Texts.ChSearchingDevice);

            // The EDS4K object is created before the probe and handed to the job. It is cleared on
            // failure, so Eds4kDevice is non-null after this method only when the probe succeeded.
            Eds4kDevice = new Eds4kDeviceClass(supportedDeviceManager, true);
            var jobInitLorsaRoDevice = new InitLorsaRoDeviceJobClass(device, Commands.I2cAddress, Eds4kDevice);
            var result = jobInitLorsaRoDevice.Execute();
            if (!result)
            {
                Eds4kDevice = null;
            }

            return result;
        }

        /// <summary>
        /// Checks, if ZBE P1 is master device and returns error if not.
        /// </summary>
        /// <returns></returns>
        private ResultClass CheckMasterDevice()
        {
            bgWorker.ReportProgress(5, "Suche ZBE P1...");

            device.Connection.Tracer.Trace("Exit pass through mode");

            // Exit pass-through mode
            var jobExitPassThroughMode = new ExitPassThroughModeJobClass(device);
            // This result is overwritten by the identify job below, so failing to leave
            // pass-through does not stop the check.
            var result = jobExitPassThroughMode.Execute();

            device.Connection.Tracer.Trace("Read DRANEREL device informations for identify connected adapter");

            // Generate a special DRANEREL package to identify the connected device
            var jobInitialize = new InitializeJobClass(device);
            result = jobInitialize.Execute();
            // An answer alone is not enough: a device whose ClassNumber differs from HpgAdapter is
            // rejected as unsupported.
            if (result)
            {
                // HPG adapter found. Continue with next step.
                if (device.ClassNumber != (int) DeviceClassEnum.HpgAdapter)
                {
                    device.Connection.Tracer.Trace("Can not connect, device not supported");
                    result = new ResultClass(Texts.ConnectionError + Texts.ChDeviceClassNotSupported);
                }
            }
            else
            {
                // no adapter found: just handle that case as zbe P1 device not found to simplify
                result = new ResultClass(Texts.ConnectionError + Texts.ErrorMessageCausesNoZBE);
            }

            return result;
        }

        /// <summary>
        /// Handles the connection with Io-Link device.
        /// </summary>
        private ResultClass HandleIoLinkConnection()
        {
            bgWorker.ReportProgress(15);

            device.Connection.Tracer.Trace("Start connecting Io-Link");

            // Open communication parallel and reset Io-Link connection if open
            var result = ResetConnection();
            // If the line cannot be reset, the adapter cannot be driven at all, so this is a hard
            // failure and no fallback is tried.
            if (!result)
            {
                result = new ResultClass(Texts.ConnectionError + Texts.ErrorMessageCausesNoZBE, Texts.ChDisableComError);
                return result;
            }

            // Waits 1000 ms between the reset and switching Io-Link on.
            Thread.Sleep(1000);
            bgWorker.ReportProgress(25);

            result = ConnectIoLink();
            if (!result)
            {
                ResetConnection(); // Reset connection because it maybe active and "port is occupied"!
                internalState = InternalStateEnum.ConnectDranerel;
                // No Io-Link answer is not an error: true is returned with ConnectionState
                // unchanged, which makes Connect continue with DRANEREL. The stage field written
                // just above is replaced by Connect anyway.
                return true;
            }

            bgWorker.ReportProgress(30);

            ushort vendorId;
            result = ReadVendorId(out vendorId);
            if (result)
            {
                // Only vendor id 348 passes. Any other value fails with the id formatted into the
                // detail text, and that failure ends the whole connect with Error instead of
                // falling back to DRANEREL.
                switch (vendorId)
                {
                    case 348:
                        break;
                    default:
                        device.Connection.Tracer.Trace("Io-Link vendor-Id not supported");
                        result = new ResultClass(Texts.ConnectionError + Texts.ErrorConnectedDeviceNotSupported,
                            string.Format(Texts.ChVendorIdNotSupported, vendorId));
                        break;
                }
            }

            if (!result)
            {
                return result;
            }

            bgWorker.ReportProgress(35);

            uint materialNumber;
            result = GetIoLinkDeviceMaterialNumber(out materialNumber);
            if (result)
            {
                // Supported device. Identify device and write common sensor informations.
                var deviceInformation = supportedDeviceManager.GetDeviceInformation(materialNumber);
                // A known number of kind Eds81xDevice selects IoLinkOnlyMode. A known number of
                // another kind leaves ConnectionState unchanged. An unknown number sets
                // NotConnected. Both of the last two later go through DRANEREL.
                if (deviceInformation != null)
                {
                    if (deviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                    {
                        device.Connection.Tracer.Trace("Io-Link sensor connected over Io-Link");
                        // Connect Io-Link sensor via Io-Link only
                        ConfigurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, deviceInformation,
                            isConnectedFromDranerel: true, deviceId: "");
                        ConnectionState = ConnectionStateEnum.IoLinkOnlyMode;
                    }
                }
                else
                {
                    ConnectionState = ConnectionStateEnum.NotConnected;
                }
            }
            else
            {
                // Return and throw error
                return result;
            }

            // Read serial number
            result = ReadIoLinkDeviceSerialNumber();
            // The serial number and software version reads run whatever the lookup decided, so a
            // device that answered the earlier reads must answer these too, or the connect fails.
            if (!result)
            {
                return result;
            }

            // Read software version
            result = ReadIoLinkDeviceSoftwareVersion();
            if (!result)
            {
                return result;
            }

            // Io-Link stays switched on only in IoLinkOnlyMode; otherwise the line is reset so the
            // DRANEREL stage can use the port, and the reset result becomes the return value.
            if (ConnectionState != ConnectionStateEnum.IoLinkOnlyMode && ConnectionState != ConnectionStateEnum.Error)
            {
                result = ResetConnection();
            }

            bgWorker.ReportProgress(40);

            return result;
        }

        /// <summary>
        /// Handles the connection with DRANEREL device.
        /// </summary>
        /// <param name="directMode"></param>
        private ResultClass HandleDranerelConnection(bool directMode)
        {
            device.Connection.Tracer.Trace("Start connecting DRANEREL");
            bgWorker.ReportProgress(55);

            // The identification steps below run in both modes; directMode only skips the channel
            // switch and the pass-through.
            ResultClass result = true;

            // Connect HPG-protocol channel
            if (!directMode)
            {
                // A failure keeps the inner error message as the detail of the new result.
                result = ConnectDranerel();
                if (!result)
                {
                    result = new ResultClass(Texts.ConnectionError + Texts.ErrorMessageCausesNoZBE, result.ErrorMessage);
                    return result;
                }

                bgWorker.ReportProgress(65);

                // Switch HPG-adapter to pass-through mode
                device.Connection.Tracer.Trace("Enter pass through mode");
                var jobEnterPassThroughMode = new EnterPassThroughModeJobClass(device, 1, false);
                // Pass-through is entered before identification, because the identify request
                // below is aimed at the sensor behind the adapter.
                result = jobEnterPassThroughMode.Execute();
                if (!result)
                {
                    result = new ResultClass(Texts.ConnectionError + Texts.ErrorMessageCausesNoZBE,
                        Texts.ChErrorZbePassThroughMode);
                    return result;
                }

                // Wait that HPG-sensor is connected to DRANEREL-device
                Thread.Sleep(500);
            }

            bgWorker.ReportProgress(70);

            // Generate a special DRANEREL package to identify the connected device
            device.Connection.Tracer.Trace("Read DRANEREL device informations for identify connected sensor");
            var jobInitialize = new InitializeJobClass(device);
            result = jobInitialize.Execute();

            // To avoid to fast generation of package problem: Some error in EDS 8k otherwise.
            if (!result)
            {
                // Generate a second DRANEREL package to identify the connected device
                jobInitialize = new InitializeJobClass(device);
                // Exactly one retry with a fresh job; a second failure ends with the no-device
                // text.
                result = jobInitialize.Execute();
                if (!result)
                {
                    return new ResultClass(Texts.ConnectionError + Texts.ChErrorZbeNoDevcieFound,
                        Texts.ChDranerelInfosError);
                }
            }

            // A DeviceClassEnum.Hpg3000 device stops here with HpgDirectMode and no further reads;
            // Connect builds its ConfigurableDevice.
            if (device.ClassNumber == (int) DeviceClassEnum.Hpg3000)
            {
                // HPG3000 connected
                device.Connection.Tracer.Trace("Connected with HPG3000");
                ConnectionState = ConnectionStateEnum.HpgDirectMode;
                return true;
            }

            // Every other class number except HpgConfigurableDevice fails, with the number
            // formatted into the detail text.
            if (device.ClassNumber != (int) DeviceClassEnum.HpgConfigurableDevice)
            {
                device.Connection.Tracer.Trace("Connected device is no HPG configurable device");
                return new ResultClass(Texts.ConnectionError + Texts.ErrorConnectedDeviceNotSupported,
                    string.Format(Texts.ChDranerelDeviceClassNotSupported, device.ClassNumber));
            }

            bgWorker.ReportProgress(80);

            // Read HPG parameter configuration
            device.Connection.Tracer.Trace("Read Hpg parameterset informations");
            var receiveHpgParameterConfigurationJobClass = new ReceiveHpgSectionIdsJobClass(device);
            result = receiveHpgParameterConfigurationJobClass.Execute();
            if (!result)
            {
                // This failure is returned unchanged, without the ConnectionError prefix that the
                // earlier steps add.
                return result;
            }

            var jobInitializeHpgDialog = new InitializeHpgDialogJobClass(device);
            result = jobInitializeHpgDialog.Execute();
            // If dialog initialisation fails, no ConfigurableDevice is created and that failed
            // result is returned after the 95 progress report.
            if (result)
            {
                var deviceInformation = supportedDeviceManager.GetDeviceInformation(device.HpgManager.MaterialNumber,
                    device.HpgManager.GroupId);
                if (deviceInformation == null)
                {
                    // An unknown material number and group id pair still connects. The code builds
                    // information of kind UnknownHpgConfigurableDevice from the material number,
                    // an empty string, an unknown family, the group id and a copy of the current
                    // section ids.
                    int[] sectionIds = new int[device.HpgManager.SectionIds.Count];
                    device.HpgManager.SectionIds.CopyTo(sectionIds, 0);
                    ConfigurableDevice = new ConfigurableDeviceClass(supportedDeviceManager,
                        new DeviceInformationClass(DeviceKindEnum.UnknownHpgConfigurableDevice,
                            device.HpgManager.MaterialNumber, "",
                            new AdditionalInformationClass(HpgConfigurableDeviceFamilyEnum.Unknown,
                                device.HpgManager.GroupId, sectionIds)),
                        isConnectedFromDranerel: true, deviceId: device.Id.Value);
                }
                else
                {
                    device.Connection.Tracer.Trace("Io-Link sensor connected over DRANEREL");
                    ConfigurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, deviceInformation,
                        isConnectedFromDranerel: true, deviceId: device.Id.Value);
                }
            }

            bgWorker.ReportProgress(95);

            return result;    
        }

        /// <summary>
        /// Reads the material number of Io-Link device.
        /// </summary>
        /// <param name="materialNumber">Returns the material number of the Io-Link device.</param>
        private ResultClass GetIoLinkDeviceMaterialNumber(out uint materialNumber)
        {
            device.Connection.Tracer.Trace("Read Io-Link material number");

            // Read material number
            var receiveIoLinkParameterJobClass = new ReceiveIoLinkParameterJobClass(device, 0x13, 0x00);
            // Asks for the parameter addressed by 0x13, 0x00; the reply is read as one
            // null-terminated ASCII text.
            var result = receiveIoLinkParameterJobClass.Execute();
            // Stays 0 unless one of the prefix branches below parses a number.
            materialNumber = 0;
            var errorCase = !result;
            if (!errorCase)
            {
                var stream = new MemoryStream(receiveIoLinkParameterJobClass.ReceivedData);
                var reader = new BufferReaderClass(stream);
                var versionString = reader.ReadString(StringStreamingEnum.StringAsciiNullTerminated, reader.UnreadBytes);
                // get material number
                if (versionString.StartsWith("Mn"))
                {
                    // "Mn" is tested before "M" because every "Mn" text also starts with "M". For
                    // example, "Mn4711" gives 4711.
                    uint materialNumberU32;
                    result = versionString.Substring(2).TryParseUInt32(out materialNumberU32);
                    if (result)
                    {
                        materialNumber = materialNumberU32;
                    }
                    else
                    {
                        errorCase = true;
                    }
                }
                else if (versionString.StartsWith("M"))
                {
                    // Form M digits R rest: in "M4711R02", R is at index 5, so Substring(1, 4)
                    // gives "4711".
                    var index = versionString.IndexOf('R');
                    // When R is missing (IndexOf returns -1) or sits at index 1, nothing is parsed
                    // and errorCase stays false. The method then succeeds with materialNumber 0;
                    // the same happens for text that starts with neither prefix.
                    if (index >= 2) // M must be on position 0 --> string must have at least 2 chars before position of R
                    {
                        uint materialNumberForTest;
                        result = versionString.Substring(1, index - 1).TryParseUInt32(out materialNumberForTest);
                        errorCase = !result;
                        if (!errorCase)
                        {
                            // The text is parsed twice: TryParseUInt32 decides success and
                            // ParseUInt32 supplies the value.
                            materialNumber = versionString.Substring(1, index-1).ParseUInt32();
                        }
                    }
                }
            }
            // Every failure, whether transport or parsing, gets the same no-answer error text.
            if (errorCase)
            {
                device.Connection.Tracer.Trace("Error reading Io-Link material number");
                result = new ResultClass(Texts.ConnectionError + Texts.ErrorConnectedDeviceNoAnswer,
                    Texts.ChReadMaterialNumberError);
            }
            return result;
        }

        /// <summary>
        /// Reads the serial number of Io-Link device.
        /// </summary>
        private ResultClass ReadIoLinkDeviceSerialNumber()
        {
            device.Connection.Tracer.Trace("Read Io-Link serial number");

            // Read serial number
            var receiveIoLinkParameterJobClass = new ReceiveIoLinkParameterJobClass(device, 0x15, 0x00);
            var result = receiveIoLinkParameterJobClass.Execute();
            uint serialNumber = 0;
            var errorCase = !result;
            if (!errorCase)
            {
                var stream = new MemoryStream(receiveIoLinkParameterJobClass.ReceivedData);
                var reader = new BufferReaderClass(stream);
                // Same pattern as the material number, with 0x15, 0x00. "Sn123" and "S123" both
                // give 123, which is written to device.SerialNumber; "Sn" is tested first for the
                // same prefix reason. Text with neither prefix succeeds and leaves
                // device.SerialNumber unchanged.
                var versionString = reader.ReadString(StringStreamingEnum.StringAsciiNullTerminated, reader.UnreadBytes);
                if (versionString.StartsWith("Sn"))
                {
                    uint serialNumberParsed;
                    result = versionString.Substring(2).TryParseUInt32(out serialNumberParsed);
                    if (result)
                    {
                        serialNumber = serialNumberParsed;
                        device.SerialNumber = serialNumber;
                    }
                    else
                    {
                        errorCase = true;
                    }

                }
                else if (versionString.StartsWith("S"))
                {
                    result = versionString.Substring(1).TryParseUInt32(out uint serialNumberForTest);
                    errorCase = !result;
                    if (!errorCase)
                    {
                        serialNumber = versionString.Substring(1).ParseUInt32();
                        device.SerialNumber = serialNumber;
                    }
                }

            }
            if (errorCase)
            {
                device.Connection.Tracer.Trace("Error reading Io-Link serial number");
                result = new ResultClass(Texts.ConnectionError + Texts.ErrorConnectedDeviceNoAnswer,
                    Texts.ChReadSerialNumberError);
            }

            return result;
        }

        /// <summary>
        /// Reads the software version of Io-Link device.
        /// </summary>
        private ResultClass ReadIoLinkDeviceSoftwareVersion()
        {
            device.Connection.Tracer.Trace("Read Io-Link software version");

            // Read software version of EDS 81x
            var receiveIoLinkParameterJobClass = new ReceiveIoLinkParameterJobClass(device, 0x17, 0x00);
            var result = receiveIoLinkParameterJobClass.Execute();
            var errorCase = !result;
            if (!errorCase)
            {
                var stream = new MemoryStream(receiveIoLinkParameterJobClass.ReceivedData);
                var reader = new BufferReaderClass(stream);
                var versionString = reader.ReadString(StringStreamingEnum.StringAsciiNullTerminated, reader.UnreadBytes);
                // Only a 4-character reply is used: the first two characters are print and the
                // last two rom. For example, "0312" gives 3 and 12, formatted as V03.12 because D2
                // pads to two digits. A reply of any other length succeeds without touching
                // device.Id.
                if (versionString.Length == 4)
                {
                    uint print, rom;
                    result = versionString.Substring(0, 2).TryParseUInt32(out print);
                    if (result)
                    {
                        print = versionString.Substring(0, 2).ParseUInt32();
                    }
                    else
                    {
                        errorCase = true;
                    }

                    result = versionString.Substring(2, 2).TryParseUInt32(out rom);
                    if (result)
                    {
                        rom = versionString.Substring(2, 2).ParseUInt32();
                    }
                    else
                    {
                        errorCase = true;
                    }

                    // Id.Parse is reached whether or not both halves parsed; errorCase decides the
                    // returned result afterwards.
                    device.Id.Parse(string.Format("EDS810  V{0,2:D2}.{1,2:D2}\r\n", print, rom));
                }
            }
            if (errorCase)
            {
                device.Connection.Tracer.Trace("Error reading Io-Link serial number");
                result = new ResultClass(Texts.ConnectionError + Texts.ErrorConnectedDeviceNoAnswer,
                    Texts.ChReadSoftwareVersionError);
            }

            return result;
        }

        /// <summary>
        /// Reads the vendor id of connected device.
        /// </summary>
        /// <param name="vendorId">Returns the vendor id.</param>
        private ResultClass ReadVendorId(out ushort vendorId)
        {
            device.Connection.Tracer.Trace("Read Io-Link vendor-Id");

            // Read VendorID for identifying of common sensor 
            var receiveIoLinkParameterJobClass =
                new ReceiveIoLinkParameterJobClass(device, 0x00, 0x08);
            var result = receiveIoLinkParameterJobClass.Execute();
            vendorId = 0;
            if (result)
            {
                // Two single-byte reads, addressed by 0x00/0x08 and then 0x00/0x09, supply the
                // high and low byte. For example, 0x12 and 0x34 give 0x1200 + 0x34 = 0x1234, which
                // is 4660. Only the first byte of each reply is used.
                vendorId = (ushort) (receiveIoLinkParameterJobClass.ReceivedData[0] << 8);
                receiveIoLinkParameterJobClass = new ReceiveIoLinkParameterJobClass(device, 0x00, 0x09);
                result = receiveIoLinkParameterJobClass.Execute();
                if (result)
                {
                    vendorId += receiveIoLinkParameterJobClass.ReceivedData[0];
                }
            }

            // If the second read fails, vendorId keeps only the high byte, but the method returns
            // a failure.
            if (!result)
            {
                device.Connection.Tracer.Trace("Error reading Io-Link vendor-Id");
                result = new ResultClass(Texts.ConnectionError + Texts.ChErrorZbeNoDevcieFound,
                    Texts.ChReadVendorIdError);
            }

            return result;
        }

        /// <summary>
        /// Resets the connection of ZBE P1.
        /// </summary>
        /// <returns></returns>
        private ResultClass ResetConnection()
        {
            device.Connection.Tracer.Trace("Reset connection");

            // Switch off Io-Link communication by setting j3 to low state 
            var resetConnectionJobClass = new ResetConnectionJobClass(device);
            // Called by Disconnect, before and after the Io-Link probe, and when Io-Link is not
            // kept; each caller decides whether a failure matters.
            return resetConnectionJobClass.Execute();
        }

        /// <summary>
        /// Connects the Io-Link port of ZBE P1.
        /// </summary>
        private ResultClass ConnectIoLink()
        {
            device.Connection.Tracer.Trace("Connect to Io-Link");

            // Switch on Io-Link by setting j3 to high state 
            var connectIoLinkJobClass = new ConnectIoLinkJobClass(device);
            // HandleIoLinkConnection calls this only after ResetConnection succeeded and the 1000
            // ms pause.
            return connectIoLinkJobClass.Execute();
        }

        /// <summary>
        /// Connects the DRANEREL port of ZBE P1.
        /// </summary>
        private ResultClass ConnectDranerel()
        {
            // Switch off Io-Link by setting j3 to low state
            var connectDranerelJobClass = new ConnectDranerelJobClass(device);
            // Called only in full mode, from HandleDranerelConnection, before pass-through is
            // entered.
            return connectDranerelJobClass.Execute();
        }
    }
}
