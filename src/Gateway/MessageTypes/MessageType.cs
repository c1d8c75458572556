namespace SMSCenter.Gateway.MessageTypes
{
    /// <summary>
    /// A major list which keeps the message type names and indexes
    /// </summary>
    public enum MessageType:int
    {
        /// <summary>
        /// Implicit numbering from 0 makes sms 0 and bulkmail 15; inserting a member shifts every
        /// later index.
        /// </summary>
        sms,
        unicodesms,
        email,
        tckimliksms,
        tckimlikunicodesms,
        binarysms,
        mms,
        wappush,
        mobilinfo,
        unicodemobilinfo,
        voicemessage,
        popupinteractive,

        turkcesms,
        verginosms,
        verginounicodesms,
        bulkmail,
        vodafoneSms,
        vodafonetckimliksms,
        tckimlikturkcesms,
        verginoturkcesms,
        telekomturkcesms,
    }
}
