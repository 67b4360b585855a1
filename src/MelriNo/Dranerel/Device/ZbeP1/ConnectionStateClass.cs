/*
 * Decodes one connection-state byte into a communication mode and several flags. Value is the only
 * stored state. Every property reads it afresh through BitCoding, so assigning Value changes
 * ComMode, PdInvalid, Established, Busy and EventFlag at once. Nothing is cached or validated.
 */
namespace MelriNo.Dranerel.Device.ZbeP1
{
    public class ConnectionStateClass
    {
        public ConnectionStateClass()
        {
            Value = (byte)0;
        }
        
        public ConnectionStateClass(byte value)
        {
            Value = value;
        }

        /// <summary>
        /// Hole den ConnectionStateClass-Wert
        /// </summary>
        public byte Value { get; set; }
        /// <summary>
        /// Hole den ComMode
        /// </summary>
        /// <value>ComMode</value>
        public ComModeEnum ComMode
        {
            get
            {
                return GetComMode();
            }
        }
        /// <summary>
        /// Hole den ComMode
        /// </summary>
        /// <returns>ComMode</returns>
        private ComModeEnum GetComMode()
        {
            // ComMode comes from the multi-bit read BitCoding.Get(Value, 0, 2), and the enum cast
            // accepts any resulting number, whether or not it names a member.
            return (ComModeEnum)BitCoding.Get(Value, 0, 2);
        }
        public bool PdInvalid
        {
            get
            {
                return GetPdInvalid();
            }
        }
        private bool GetPdInvalid()
        {
            // PdInvalid, Established and Busy use bit indexes 6, 2 and 3, numbered the same way as
            // bit 7 of EventFlag.
            return BitCoding.Get(Value, 6);
        }
        public bool Established
        {
            get
            {
                return GetEstablished();
            }
        }
        private bool GetEstablished()
        {
            return BitCoding.Get(Value, 2);
        }
        public bool Busy
        {
            get
            {
                return GetBusy();
            }
        }
        private bool GetBusy()
        {
            return BitCoding.Get(Value, 3);
        }
        /// <summary>
        /// Hole das Event-Flag (Bit 7, wie im IO-Link-Statusoktett)
        /// </summary>
        public bool EventFlag
        {
            get
            {
                return BitCoding.Get(Value, 7);
            }
        }
 }
}
