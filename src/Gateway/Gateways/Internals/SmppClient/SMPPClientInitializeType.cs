namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    /// <summary>
    /// SMPPClient instance type
    /// </summary>
    public enum SMPPClientInitializeType : byte
    {
        /// <summary>
        /// UnKnow is 0, the value an unset byte field of this type holds.
        /// </summary>
        UnKnow = 0,
        Transceiver = 1,
        Transmitter = 2,
        Receiver = 3,
        /// <summary>
        /// Special SMPPClient instance. Just work in one thread
        /// </summary>
        OnlyTransmit = 4,
    }
}
