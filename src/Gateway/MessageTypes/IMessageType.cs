namespace SMSCenter.Gateway.MessageTypes
{
    /// <summary>
    /// Provides Message Type equivalent class
    /// </summary>
    public interface IMessageType
    {
        // 
        // Message Type Identifier
        // 
        byte Id { get; }

        /// <summary>
        /// Message Type Identifier Key. To Compare other Identifier(s) of Message Type(s)
        /// </summary>
        string Key { get; }

        /// <summary>
        /// A definition for explaniain server meaning of this Messate Type
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Get Message Length
        /// ex: if Message Type is tckimliksms and MessageContent is "Hello John Doe Peter John Doe.", length must be 53
        /// </summary>
        /// <param name="messageContent"></param>
        /// <returns>Message lentgh(s) according to type</returns>
        int GetMessageLength(string messageContent);

        /// <summary>
        /// Get message by parting
        /// ex: if Message Type is tckimliksms and MessageContent is "Hello John Doe Peter John Doe.", Parts must be ["Hello ", "JOHN DOE", " PETER ", "JOHN DOE."]
        /// </summary>
        /// <param name="messageContent"></param>
        /// <returns></returns>
        string[] GetMessageParts(string messageContent);

        /// <summary>
        /// Multilipier for message part
        /// </summary>
        int Multiplier { get; }
    }
}
