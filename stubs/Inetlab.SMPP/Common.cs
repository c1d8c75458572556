// Stand-in for the Inetlab.SMPP library (1.x API shape) with only the members the program calls,
// written from the program's call sites. This file: the enums and small value classes of
// Inetlab.SMPP.Common. Numeric values are those of the SMPP v3.4 specification.
namespace Inetlab.SMPP.Common
{
    /// <summary>SMPP v3.4 command_status values (spec section 5.1.3).</summary>
    public enum CommandStatus : uint
    {
        ESME_ROK = 0x00, ESME_RINVMSGLEN = 0x01, ESME_RINVCMDLEN = 0x02, ESME_RINVCMDID = 0x03,
        ESME_RINVBNDSTS = 0x04, ESME_RALYBND = 0x05, ESME_RINVPRTFLG = 0x06, ESME_RINVREGDLVFLG = 0x07,
        ESME_RSYSERR = 0x08, ESME_RINVSRCADR = 0x0A, ESME_RINVDSTADR = 0x0B, ESME_RINVMSGID = 0x0C,
        ESME_RBINDFAIL = 0x0D, ESME_RINVPASWD = 0x0E, ESME_RINVSYSID = 0x0F, ESME_RCANCELFAIL = 0x11,
        ESME_RREPLACEFAIL = 0x13, ESME_RMSGQFUL = 0x14, ESME_RINVSERTYP = 0x15, ESME_RINVNUMDESTS = 0x33,
        ESME_RINVDLNAME = 0x34, ESME_RINVDESTFLAG = 0x40, ESME_RINVSUBREP = 0x42, ESME_RINVESMCLASS = 0x43,
        ESME_RCNTSUBDL = 0x44, ESME_RSUBMITFAIL = 0x45, ESME_RINVSRCTON = 0x48, ESME_RINVSRCNPI = 0x49,
        ESME_RINVDSTTON = 0x50, ESME_RINVDSTNPI = 0x51, ESME_RINVSYSTYP = 0x53, ESME_RINVREPFLAG = 0x54,
        ESME_RINVNUMMSGS = 0x55, ESME_RTHROTTLED = 0x58, ESME_RINVSCHED = 0x61, ESME_RINVEXPIRY = 0x62,
        ESME_RINVDFTMSGID = 0x63, ESME_RX_T_APPN = 0x64, ESME_RX_P_APPN = 0x65, ESME_RX_R_APPN = 0x66,
        ESME_RQUERYFAIL = 0x67, ESME_RINVOPTPARSTREAM = 0xC0, ESME_ROPTPARNOTALLWD = 0xC1,
        ESME_RINVPARLEN = 0xC2, ESME_RMISSINGOPTPARAM = 0xC3, ESME_RINVOPTPARAMVAL = 0xC4,
        ESME_RDELIVERYFAILURE = 0xFE, ESME_RUNKNOWNERR = 0xFF
    }

    /// <summary>SMPP v3.4 command_id values of the PDUs this client sends or answers.</summary>
    public enum CommandSet : uint
    {
        GenericNack = 0x80000000,
        BindReceiver = 0x01, BindReceiverResp = 0x80000001,
        BindTransmitter = 0x02, BindTransmitterResp = 0x80000002,
        SubmitSm = 0x04, SubmitSmResp = 0x80000004,
        DeliverSm = 0x05, DeliverSmResp = 0x80000005,
        Unbind = 0x06, UnbindResp = 0x80000006,
        BindTransceiver = 0x09, BindTransceiverResp = 0x80000009,
        EnquireLink = 0x15, EnquireLinkResp = 0x80000015
    }

    /// <summary>data_coding values. Octets1 is the first "octet unspecified (8-bit binary)" code of the spec (0x02).</summary>
    public enum DataCodings : byte { Default = 0x00, Octets1 = 0x02, UCS2 = 0x08 }

    public enum ConnectionMode { Transmitter, Receiver, Transceiver }

    public enum ConnectionStatus { Closed, Connected, Bound }

    /// <summary>Message type bits of esm_class (mask 0x3C).</summary>
    public enum MessageTypes : byte { Default = 0x00, SMSC_DeliveryReceipt = 0x04 }

    /// <summary>SMPP v3.4 message_state values (spec section 5.2.28).</summary>
    public enum MessageState : byte
    {
        None = 0, Enroute = 1, Delivered = 2, Expired = 3, Deleted = 4,
        Undeliverable = 5, Accepted = 6, Unknown = 7, Rejected = 8
    }

    /// <summary>Concatenation info of one part (8-bit reference UDH, IEI 0x00).</summary>
    public class Concatenation
    {
        public byte ReferenceNumber { get; set; }
        public byte Total { get; set; }
        public byte SequenceNumber { get; set; }
    }

    /// <summary>Delivery receipt parsed from a deliver_sm text (and its receipt TLVs, when present).</summary>
    public class Receipt
    {
        public string MessageId { get; set; }
        public MessageState State { get; set; }
        public string ErrorCode { get; set; }
        public string Text { get; set; }
    }
}
