/*
 * Defines the exception types the system throws, all derived from ExceptionBase. Every type except
 * SystemInProtectedModeException has a protected (SerializationInfo, StreamingContext)
 * constructor, so it can be rebuilt when deserialized. Several add a convenience constructor that
 * formats an id, hint or key into a fixed message. The two item exceptions also keep the Type of
 * the item involved.
 */
using System;
using System.Data.SqlTypes;
using System.Runtime.Serialization;
using CMFNET.CommonLibrary;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class MessageLocallyExpiredException : ExceptionBase
    {
        public MessageLocallyExpiredException(string message) : base(message) { }
        public MessageLocallyExpiredException(string message, Exception innerException) : base(message, innerException) { }
        protected MessageLocallyExpiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GatewayException : ExceptionBase
    {
        public GatewayException(string message) : base(message) { }
        public GatewayException(string message, Exception innerException) : base(message, innerException) { }
        protected GatewayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ResellerAlreadyExistException : ExceptionBase
    {
        public ResellerAlreadyExistException(string message) : base(message) { }
        /// <summary>
        /// The int overload chains to the message overload, e.g. reseller 42 gives "Reseller '42'
        /// is already exist.".
        /// </summary>
        public ResellerAlreadyExistException(int resellerId) : this(string.Format("Reseller '{0}' is already exist.", resellerId)) { }
        protected ResellerAlreadyExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ResellerNotExistException : ExceptionBase
    {
        public ResellerNotExistException(string message) : base(message) { }
        /// <summary>
        /// Same pattern as above, e.g. reseller 42 gives "Reseller '42' is not exist.".
        /// </summary>
        public ResellerNotExistException(int resellerId) : this(string.Format("Reseller '{0}' is not exist.", resellerId)) { }
        protected ResellerNotExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UserAlreadyExistException : ExceptionBase
    {
        public UserAlreadyExistException(string message) : base(message) { }
        public UserAlreadyExistException(int userId) : this(string.Format("User '{0}' is already exist", userId)) { }
        protected UserAlreadyExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UserNotExistException : ExceptionBase
    {
        /// <summary>
        /// The only public constructor wraps the hint in a fixed message, so callers cannot pass
        /// their own text.
        /// </summary>
        public UserNotExistException(string userHint) : base(string.Format("User '{0}' is not exist.", userHint)) { }
        protected UserNotExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GatewayNotFoundException : ExceptionBase
    {
        /// <summary>
        /// The gateway name is only placed in the message text and is not kept as a separate
        /// property.
        /// </summary>
        public GatewayNotFoundException(string gatewayName) : base(string.Format("No found '{0}' gateway.", gatewayName)) { }
        protected GatewayNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class XmlConfigFileException : ExceptionBase
    {
        public XmlConfigFileException(string message, Exception innerException) : base(message, innerException) { }
        protected XmlConfigFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SecurityViolationException : ExceptionBase
    {
        public SecurityViolationException(string message) : base(message) { }
        protected SecurityViolationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SystemInProtectedModeException : ExceptionBase
    {
        public SystemInProtectedModeException() : base("System is runing at protected mode.") { }
    }

    [Serializable]
    public class SystemNotReadyException : ExceptionBase
    {
        public SystemNotReadyException() : base("System was stoped or not started.") { }
        protected SystemNotReadyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ItemSaveNotEffectException : ExceptionBase
    {
        /// <summary>
        /// Set only by the public constructors; the serialization constructor does not restore it,
        /// so Item is null on an instance rebuilt from SerializationInfo.
        /// </summary>
        private Type item;

        public ItemSaveNotEffectException(string message, Type item) : base(message) { this.item = item; }
        /// <summary>
        /// The message uses the type's short name and the key, e.g. an Invoice type with key "5"
        /// gives "Invoice's #5 was saved but no reccord affected"; item must be non-null because
        /// item.Name is read while building the message.
        /// </summary>
        public ItemSaveNotEffectException(Type item, string key) : this(string.Format("{0}'s #{1} was saved but no reccord affected", item.Name, key), item) { }

        protected ItemSaveNotEffectException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public Type Item { get { return item; } }
    }

    [Serializable]
    public class ItemNotFoundException : ExceptionBase
    {
        private Type item;

        public ItemNotFoundException(string message, Type item) : base(message) { this.item = item; }
        /// <summary>
        /// Same shape as the save exception, e.g. an Invoice type with key "5" gives "Can't found
        /// Invoice's #5.".
        /// </summary>
        public ItemNotFoundException(Type item, string key) : this(string.Format("Can't found {0}'s #{1}.", item.Name, key), item) { }

        protected ItemNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public Type Item { get { return item; } }
    }
}
