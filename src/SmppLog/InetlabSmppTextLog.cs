using System;
using Inetlab.SMPP.Common;
using Inetlab.SMPP.PDU;
using SMSCenter.SystemClasses;

namespace SMSCenter.SmppLog
{
    /// <summary>
    /// Inetlab.SMPP.SmppClient class için özel log sınıfı
    /// </summary>
    public class InetlabSmppTextLog
    {
        /// <summary>
        /// Direction only selects the prefix written before the event text; outgoing is the default
        /// in the shorter AddEvent overloads.
        /// </summary>
        public enum EventDirection
        {
            edOutgoing = 0,
            edIncoming = 1
        }

        public bool IsInfoLogEnabled
        {
            get { return LogManager.SmppLog.IsInfoEnabled; }
        }

        /// <summary>
        /// Reads the same flag as IsInfoLogEnabled, so turning SmppLog info off reports database
        /// logging as off too.
        /// </summary>
        public bool IsDbLogEnabled
        {
            get { return LogManager.SmppLog.IsInfoEnabled; }
        }

        /// <summary>
        /// Error flag comes from SystemLog, not SmppLog, because exception events are written to
        /// the system log.
        /// </summary>
        public bool IsErrorLogEnabled
        {
            get { return LogManager.SystemLog.IsErrorEnabled; }
        }

        /// <summary>
        /// İnetlab clienta eklenen event loglarını bu metoda yönlendirerek loga yazar.
        /// </summary>
        /// <param name="text"> Event'in başlığı. log dosyasında > <<< - "nın ardından yazılır </param>
        /// <param name="details"> Event'in ayrıntısı </param>
        /// <param name="direction">Eventin Inetlab tarafından gönderildiği ya da Inetlab a geldiğini belirtir.</param>
        public void AddEvent(string text, string details, EventDirection direction)
        {
            // Incoming events get "<<< - " and outgoing ones ">>> - ", so a reader can tell the
            // direction in the log file.
            string d = (direction == EventDirection.edIncoming) ? "<<< - " : ">>> - ";
            var text2 = "";
            
            // A null details value passes this check and reaches Split, so callers pass
            // string.Empty rather than null when there are no details.
            if (details != "")
            {
                // Callers build multi-line details with '\r'; each piece is re-joined with "\n"
                // plus an indent so details show as indented lines under the title.
                var lines = details.Split(new char[] { '\r' });
                // For example "A\rB" becomes "A\n       B", appended directly after the title with
                // no separator.
                text2 = string.Join("\n       ", lines);
            }

            LogManager.SmppLog.Info(d + text + text2);

            
        }

        public void AddEvent(string text)
        {
            // Events with no details are always logged as outgoing.
            AddEvent(text, string.Empty, EventDirection.edOutgoing);

        }

        public void AddEvent(string text, string details)
        {
            AddEvent(text, details, EventDirection.edOutgoing);

        }

        public void AddExceptionEvent(Exception ex)
        {
            AddExceptionEvent("", ex);
        }

        public void AddExceptionEvent(string message, Exception ex)
        {

            // The message text is built only when error logging is on, which avoids walking the
            // exception chain for nothing.
            if (IsErrorLogEnabled)
            {
                // Lines are separated with '\r' here, as in the other builders, but this text goes
                // to SystemLog.Warn and not through AddEvent.
                var withTo = string.IsNullOrEmpty(message) ? "" : message + "\r";
                withTo += ex.Message + "\r" + ex.StackTrace + "\r";

                Exception ex2 = ex.InnerException;
                // Each inner exception in turn adds its message and stack trace, down to the
                // innermost one.
                while (ex2 != null)
                {
                    withTo += ex2.Message + "\r" + ex2.StackTrace + "\r";
                    ex2 = ex2.InnerException;
                }
                // Written at Warn level, although the check above is on the Error flag; the
                // exception object is also passed so the logger can render it.
                LogManager.SystemLog.Warn(withTo, ex);
            }
        }
        /// <summary>
        /// Tcp Connect eventlerini loglar
        /// </summary>
        /// <param name="ip"> Baglanılan ip </param>
        /// <param name="port">Baglanılan port</param>
        public void AddTcpConnectLog(string ip, int port)
        {
            AddEvent($"Connected to {ip}:{port}");
        }

        /// <summary>
        /// Tcp Disconnect eventlerini loglar
        /// </summary>
        /// <param name="bindType"> Inetlap tarafına bağlanıtı tipini belirtir</param>
        /// <param name="ip"> Baglanılan ip </param>
        /// <param name="port">Baglanılan port</param>
        public void AddTcpDisconnectLog(string bindType, string ip, int port)
        {
            AddEvent($"Disconnected to {ip}:{port} BindType : {bindType}");
        }

        /// <summary>
        /// Bind eventlerini loglar
        /// </summary>
        /// <param name="status"> Bind sonucunda dönen status </param>
        /// <param name="systemId">Bind için kullanılan systemId </param>
        /// <param name="command"> Bind'in ne olduğunu belirten enum</param>
        public void AddInitializeLog(CommandStatus status, string systemId, CommandSet command)
        {

            // ESME_ROK is the SMPP success status; any other status is logged as a failed bind,
            // naming the bind command.
            if (status == CommandStatus.ESME_ROK)
            {
                AddEvent("SmppClient bound. Bind result : system is " + systemId + " with status " + status.ToString());
            }
            else
            {
                AddEvent("Bad status returned during Bind : " + command.ToString() + " with status " + status.ToString());
            }
        }

        /// <summary>
        /// Unbind eventlerini loglar
        /// </summary>
        /// <param name="status"> Unbind sonucunda dönen status </param>
        public void AddUnbind(CommandStatus status, CommandSet command)
        {
            if (status == CommandStatus.ESME_ROK)
            {
                AddEvent("SmppClient unbound. UnBind result with status " + status.ToString());

            }
            else
            {
                AddEvent("Bad status returned during UnBind : " + command.ToString() + " with status " + status.ToString());
            }
        }

        /// <summary>
        /// Submit işleminin başladığı zamanı loglar
        /// </summary>
        /// <param name="date">Başlangıç zamanı</param>
        public void AddSubmitStartLog(DateTime date)
        {
            AddEvent("Submit Message Started at : " + date.ToLongTimeString() + " -----------------------------");
        }

        /// <summary>
        /// Submit işleminin bittiği zamanı loglar
        /// </summary>
        /// <param name="date">Bitiş zamanı</param>
        public void AddSubmitEndLog(DateTime date)
        {
            AddEvent("Submit Message Ended at : " + date.ToLongTimeString() + " -----------------------------");
        }

        /// <summary>
        /// Asenkron submite gönderim eventini loglar
        /// </summary>
        /// <param name="msgId">Submit edilirken kullanılan id </param>
        /// <param name="sequenceNumber">Submit edilirken kullanılan sequenceNumber</param>
        /// <param name="result">Submit sonucunda dönen değer 0 : Başarılı Diğerleri hata kodu</param>
        public void AddSubmitMessageAsyncLog(string msgId, uint sequenceNumber, int result)
        {
            // A result of 0 means success, a negative result is an internal error code and a
            // positive result is an SMPP command status; each kind uses its own description
            // lookup.
            if (result == 0)
            {
                AddEvent("AsynchMessageSubmitted Message Id : " + msgId + " , seq : " + sequenceNumber + " ");
            }
            else if (result < 0)
            {
                // The '\r' breaks stay in the title, and only the details text is split and
                // re-indented by AddEvent.
                AddEvent("AsynchMessage submit failed. Error : " + result.ToString() + " \r Message Id : " + msgId + " \r seq : " + sequenceNumber.ToString(), SmppErorCodeDescriptions.GetInternalErrorCodeDescription(result));
            }
            else
            {
                AddEvent("AsynchMessage submit failed. Error : " + result.ToString() + " \r Message Id : " + msgId + " \r seq : " + sequenceNumber.ToString(), SmppErorCodeDescriptions.GetCommandStatusErrorCodeDescription(result));
            }
        }

        /// <summary>
        /// Senkron Submit eventlerini loglar
        /// </summary>
        /// <param name="msgId">Submit edilen MsgId</param>
        /// <param name="orderId">Submit Edilen OrderId</param>
        /// <param name="remoteId">Operator tarafındaki id'si.</param>
        /// <param name="response"> Sunucudan cevap olarak gelen response.</param>
        public void AddSubmitMessageSynchLog(int msgId, int orderId, string remoteId, SubmitSmResp response)
        {
            // A null response is logged as a failure without a status and without RemoteId.
            if (response == null)
            {
                AddEvent("SynchMessage submit failed. Status is null. Message Id : " + msgId.ToString() + "  OrderId : " + orderId.ToString() + " ");
            }
            else
            {
                // RemoteId is written only on success.
                if (response.Status == CommandStatus.ESME_ROK)
                    AddEvent("SynchMessageSubmitted Message Id : " + msgId.ToString() + "  OrderId : " + orderId.ToString() + "  RemoteId : " + remoteId);
                else
                {
                    AddEvent("SynchMessage submit failed. Error : " + response.Status.ToString() + " \r MessageId : " + msgId.ToString() + "  OrderId : " + orderId.ToString(), SmppErorCodeDescriptions.GetInetlabCommandStatusErrorCodeDescription(response.Status));
                }
            }
        }

        /// <summary>
        /// Asenkron submitlerin response'larina yazilir.
        /// </summary>
        /// <param name="msgId"> Submit edilirken kullanılan id </param>
        /// <param name="orderId"> Submit edilirken kullanılan orderId</param>
        /// <param name="sequence"> Submit edilirken kullanılan sequenceNumber</param>
        public void AddSubmitMessageAsynchLog(int msgId, int orderId, string sequence)
        {
            AddEvent("ASynchMessageSubmitted Message Id : " + msgId.ToString() + "  OrderId : " + orderId.ToString() + "  Sequence : " + sequence);
        }

        /// <summary>
        /// Report request loglari.
        /// </summary>
        /// <param name="msgId"> Rapor alınmak istenen mesajın Id'si </param>
        /// <param name="seqNum">Sequence Id's</param>
        /// <param name="result">Requestin sonucunda dönen değer</param>
        public void AddReportRequestLog(string msgId, uint seqNum, int result)
        {
            // The result uses the same three-way split as AddSubmitMessageAsyncLog: 0 is success,
            // negative is internal and positive is a command status.
            if (result == 0)
            {
                AddEvent("Report Requested. Message Id : " + msgId + " \r Sequence Number : " + seqNum.ToString());
            }
            else if (result < 0)
            {
                AddEvent("Report Request failed. Error : " + result.ToString() + " \r Message Id : " + msgId + " \r Sequence Number : " + seqNum.ToString(), SmppErorCodeDescriptions.GetInternalErrorCodeDescription(result));
            }
            else
            {
                AddEvent("Report Request failed. Error : " + result.ToString() + " \r Message Id : " + msgId + " \r Sequence Number : " + seqNum.ToString(), SmppErorCodeDescriptions.GetCommandStatusErrorCodeDescription(result));
            }

        }


        /// <summary>
        /// Sunucudan gelen mesajlarin loglanmasini saglar
        /// </summary>
        /// <param name="Destination">Mesajin gitmek istediği adres</param>
        /// <param name="DestNPI">Inetlab.SMPP.Common.NumberPlan cast edilerek gelen bu değer destination'un hangi numara turu oldugunu belirtir.</param>
        /// <param name="DestTON">Inetlab.SMPP.Common.TypeOfNumber cast edilerek gelen bu değer destination'un numara tipini belirtir.</param>
        /// <param name="Encoding">Inetlab.SMPP.Common.DataCodings gelen bu değer message'in encodingini belirtir.</param>
        /// <param name="ExtendedParameters">Esmeye gönderilen ek parametreler</param>
        /// <param name="Originator">Mesajin geldiği adres</param>
        /// <param name="OrigNPI">Inetlab.SMPP.Common.NumberPlan cast edilerek gelen bu değer Originator'un hangi numara turu oldugunu belirtir.</param>
        /// <param name="OrigTON">Inetlab.SMPP.Common.TypeOfNumber cast edilerek gelen bu değer originator'ün numara tipini belirtir.</param>
        /// <param name="ServiceType">Mesajın servisini belitirbilen string</param>
        /// <param name="SMText">Gelen Mesajin text'i</param>
        /// <param name="UserDataHeader">Mesajin UDH'ı</param>
        public void AddMessageReceivedLog(string Destination,
  int DestNPI, int DestTON, Inetlab.SMPP.Common.DataCodings Encoding,
  string ExtendedParameters, string Originator,
  int OrigNPI, int OrigTON, string ServiceType, string SMText, string UserDataHeader)
        {

            // Each field ends with '\r' so that AddEvent turns it into its own indented line.
            string message = "";
            message += "OnSmppMessageReceived\r";
            message += "Destination: " + Destination + "\r";
            message += "DestNPI: " + DestNPI + "\r";
            message += "DestTON: " + DestTON + "\r";
            message += "Encoding: " + Encoding.ToString() + "\r";
            message += "ExtendedParameters: " + ExtendedParameters + "\r";
            message += "Originator: " + Originator + "\r";
            message += "OrigNPI: " + OrigNPI + "\r";
            message += "OrigTON: " + OrigTON + "\r";
            message += "ServiceType: " + ServiceType + "\r";
            message += "SMText: " + SMText + "\r";
            message += "UDH: " + UserDataHeader + "\r";
            // Passing a null char array to TrimEnd trims whitespace, which removes the final '\r'
            // so no empty indented line is left at the end.
            message = message.TrimEnd((char[])null);

            AddEvent("Message received", message, InetlabSmppTextLog.EventDirection.edIncoming);
        }


        /// <summary>
        /// Sunucudan gelen Report'larin loglanmasini saglar
        /// </summary>
        /// <param name="e">İçeriğinde gelen Report'un bilgileri bulunur.</param>
        public void AddStatusReportReceivedLog(DeliverSm e)
        {
            String message = "";
            message += "OnSmppStatusReportReceived\r";
            message += "Destination: " + e.DestAddr + "\r";
            message += "DestNPI: " + e.DestAddrNpi + "\r";
            message += "DestTON: " + e.DestAddrTon + "\r";
            // Receipt is read without a null check, so this is meant only for deliver_sm PDUs that
            // carry a delivery receipt.
            message += "FailureReason: " + e.Receipt.ErrorCode + "\r";
            message += "MessageID: " + e.Receipt.MessageId + "\r";
            message += "Originator: " + e.SourceAddr + "\r";
            message += "OrigNPI: " + e.SourceAddrNpi + "\r";
            message += "OrigTON: " + e.SourceAddrTon + "\r";
            message += "SMStatus:  : " + SmppErorCodeDescriptions.GetInetlabMessageStateDescription(e.Receipt.State) + "\r";
            message += "SMText: " + e.Receipt.Text + "\r";
            message = message.TrimEnd((char[])null);

            // The empty title puts the details directly after the direction prefix.
            AddEvent("", message, InetlabSmppTextLog.EventDirection.edIncoming);

        }

        /// <summary>
        /// Sunucudan gelen message report'larinin loglanmasini saglar
        /// </summary>
        /// <param name="e">İçeriğinde gelen Report'un bilgileri bulunur.</param>
        /// <returns>Detay olarak logda görünmesi için hazırlıyor.</returns>
        public string GetStatusReportReceivedArgDetails(DeliverSm e)
        {
            string message = "";
            message +=
                $"Destination: {e.DestAddr} DestNPI: {e.DestAddrNpi} " +
                $"DestTON: {e.DestAddrTon} " +
                $"FailureReason: {e.Receipt.ErrorCode}" +
                $" MessageID: {e.Receipt.MessageId}" +
                $" Originator: {e.SourceAddr}" +
                $" OrigNPI: {e.SourceAddrNpi}" +
                $" OrigTON: {e.SourceAddrTon}" +
                $" SMStatus: {SmppErorCodeDescriptions.GetInetlabMessageStateDescription(e.Receipt.State)}" +
                $" SMText: {e.Receipt.Text}";
            return message;
        }

        /// <summary>
        /// Asenkron gonderilen mesaji kontrol etmek icin kullanilir.
        /// </summary>
        /// <param name="e">Geri donen mesajin detayları ile birlikte gelir.</param>
        public void AddSubmitResponseAsyncReceivedLog(SubmitSmResp e)
        {
            string message = "";
            // Fields are separated by spaces, not '\r', so the whole event stays on one log line.
            message += " MessageID: " + e.MessageId;
            message += " SequenceNumber: " + e.Sequence;
            message += " Status: " + e.Status + " : " +
                                  SmppErorCodeDescriptions.GetInetlabCommandStatusErrorCodeDescription(e.Status);
            message = message.TrimEnd((char[]) null);
            AddEvent("SubmitResponseAsync", message, InetlabSmppTextLog.EventDirection.edIncoming);
        }



public void AddQueryResponseReceivedLog(int FailureReason, DateTime FinalDate, string MessageID, uint SequenceNumber, int SMStatus)
        {
            string message = "";
            message += "OnSmppQueryResponseReceived\r";
            message += "FailureReason: " + FailureReason.ToString() + " : " +
                                  SmppErorCodeDescriptions.GetNetworkErrorCodeDescription(FailureReason) + "\r";
            message += "FinalDate: " + FinalDate.ToString() + "\r";
            message += "MessageID: " + MessageID + "\r";
            message += "SequenceNumber: " + SequenceNumber.ToString() + "\r";
            message += "SMStatus: " + SMStatus.ToString() + " : " + SmppErorCodeDescriptions.GetMessageStateDescription(SMStatus) + "\r";
            message = message.TrimEnd((char[]) null);
            AddEvent("QueryResponseReceived report received", message, InetlabSmppTextLog.EventDirection.edIncoming);
        }

public void AddDeleteResponseReceivedLog(uint SequenceNumber, int Status)
        {
            string message = "";
            message += "OnSmppDeleteResponseReceived\r";
            message += "SequenceNumber: " + SequenceNumber.ToString() + "\r";
            // Only the raw status number is written; the trailing ": " has no description after
            // it, and TrimEnd removes the '\r' that follows.
            message += "Status: " + Status.ToString() + " : \r";

            message = message.TrimEnd((char[]) null);
            AddEvent("Delete Response received", message, InetlabSmppTextLog.EventDirection.edIncoming);

        }

        /// <summary>
        /// Data is read without a null check; Client and Sequence are written on one line.
        /// </summary>
        public void AddPduRejectedLog(SmppPDU data)
        {
            string message = "";
            message += " Client: " + data.Client;
            message += " SequenceNumber: " + data.Sequence;
            AddEvent("PduRejected", message, InetlabSmppTextLog.EventDirection.edIncoming);
        }


    }
}
