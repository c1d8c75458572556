using System;
using Inetlab.SMPP.Common;
using SMSCenter.DatabaseBlock;

namespace SMSCenter.SmppLog
{
    /// <summary>
    /// Inetlab.SMPP.SmppClient kütühanesi için veritabanına yazan özel log sınıfı
    /// </summary>
    public class SmppDbLog
    {
        /// <summary>
        /// The timestamp is taken in UTC at every read, so each row gets the time of its own
        /// insert.
        /// </summary>
        public DateTime ProcessTime => DateTime.UtcNow;

        /// <summary>
        /// Asenkron submit mesajarının loglanmasını sağlar
        /// </summary>
        /// <param name="sequence">Mesajın hangi sirada oldugunu gosterir.</param>
        /// <param name="remoteMessageId">Mesajin id'si</param>
        /// <param name="destination">mesajın adresi</param>
        /// <param name="gateway">mesajın oldugu gateway</param>
        /// <param name="connectionId">smppconnectionId operator a baglanilirken dondugu id</param>
        /// <param name="originator">mesajın geldiği numara</param>
        /// <param name="messageId">Systemdeki id</param>
        /// <param name="orderId">systemdeki id sistem devamlı 0 alıyor.</param>
        public void AddInetlabSubmitMessageAsynchLog(string sequence, string remoteMessageId, string destination, string gateway, int connectionId, string originator, int messageId, int orderId)
        {
            string operation = "SubmitMessageAsynchron";


            // Async submit rows are stored with an empty status and description, because no
            // response exists yet when they are written.
            string description = ""; // boş string tanımla
            string status = ""; // boş string tanımla
            InsertLog(sequence, status, remoteMessageId, operation, gateway, connectionId, destination, originator, description, messageId, orderId);
        }

        /// <summary>
        /// Senkron submit mesajarının loglanmasını sağlar
        /// </summary>
        /// <param name="sequence">Mesajın hangi sirada oldugunu gosterir.</param>
        /// <param name="remoteMessageId">Mesajin id'si</param>
        /// <param name="destination">mesajın adresi</param>
        /// <param name="response">Gateway'den dönen response.</param>
        /// <param name="gateway">mesajın oldugu gateway</param>
        /// <param name="connectionId">smppconnectionId operator a baglanilirken dondugu id</param>
        /// <param name="originator">mesajın geldiği numara</param>
        /// <param name="messageId">Systemdeki id</param>
        /// <param name="orderId">systemdeki id sistem devamlı 0 alıyor.</param>
        public void AddInetlabSubmitMessageSynchLog(string sequence, string remoteMessageId, string destination, Inetlab.SMPP.PDU.SubmitSmResp response, string gateway, int connectionId, string originator, int messageId, int orderId)
        {
            string operation = "SubmitMessageSynchron";

            // A null response gives an empty description and the literal status "Null", so the row
            // is still written.
            string description = response == null ? "" : SmppErorCodeDescriptions.GetInetlabCommandStatusErrorCodeDescription(response.Status); //eğer response boş gelirse hata kodunun açıklaması boş yoksa getir
            string status = response == null ? "Null" : response.Status.ToString();// eğer response boş gelirse status null değilse statusunu göster
            InsertLog(sequence, status, remoteMessageId, operation, gateway, connectionId, destination, originator, description, messageId, orderId);
        }

        /// <summary>
        /// Asenkron yollanan mesajı operatorden kontrol etmek için yollandiğı yerdir.ş
        /// </summary>
        /// <param name="e">Gateway'den dönen response.</param>
        /// <param name="gatewayName">mesajın oldugu gateway</param>
        /// <param name="connectionId">smppconnectionId operator a baglanilirken dondugu id</param>
        public void AddInetlabSubmitResponseAsyncReceivedLog(Inetlab.SMPP.PDU.SubmitSmResp e, string gatewayName, int connectionId)
        {
            string operation = "SubmitResponseAsyncReceived";
            string description = SmppErorCodeDescriptions.GetInetlabCommandStatusErrorCodeDescription(e.Status);

            // Responses cannot be matched to destination or originator here, so those columns get
            // DBNull, and messageId and orderId are 0.
            InsertLog(e.Sequence.ToString(), e.Status.ToString(), e.MessageId, operation, gatewayName, connectionId, null, null, description, 0, 0);

        }


        /// <summary>
        /// Sunucudan gelen Report'larin loglanmasini saglar
        /// </summary>
        /// <param name="e">İçeriğinde gelen Report'un bilgileri bulunur.</param>
        /// <param name="description">Smpp kütühanesinde oluşmus log</param>
        /// <param name="gatewayName">mesajın oldugu gateway</param>
        /// <param name="connectionId">smppconnectionId operator a baglanilirken dondugu id</param>
        public void AddInetlabStatusReportReceivedLog(Inetlab.SMPP.PDU.DeliverSm e, string description, string gatewayName, int connectionId)
        {
            string operation = "StatusReportReceived";

            // "-1" marks the sequence as not applicable, since a delivery report row is keyed by
            // the receipt's remote message id; Receipt must not be null.
            InsertLog("-1", e.Receipt.State.ToString(), e.Receipt.MessageId, operation, gatewayName, connectionId, e.DestAddr, e.SourceAddr, description, 0, 0);
        }

        /// <summary>
        /// Reddedilmiz mesajların loglanmasını sağlar
        /// </summary>
        /// <param name="data"> Kütühanede oluşan pdu mesajı</param>
        /// <param name="gatewayName"> mesajın oldugu gateway </param>
        /// <param name="SmppConnectionId"> SmppConnectionId operatore baglanınca dondugu id.</param>
        public void AddInetlabRejectedPduLog(Inetlab.SMPP.PDU.SmppPDU data, string gatewayName, int SmppConnectionId)
        {
            string operation = "RejectedPdu";
            string description = "Connection is broken";
            // A rejected PDU has no remote message id, so "-1" is stored; the description is fixed
            // whatever the actual cause of the rejection.
            InsertLog(data.Sequence.ToString(), data.Status.ToString(),"-1", operation, gatewayName, SmppConnectionId, null, null, description, 0, 0);
        }

        /// <summary>
        /// Sistemden gönderdiğimiz ve smpp client tarafından oluşturulan pdu'nun loglanmasını sağlar
        /// </summary>
        /// <param name="data">Smpp client tarafından oluşturulan pdu'yu içerir.</param>
        public void AddReceivedPduLog(Inetlab.SMPP.PDU.SubmitSm data)
        {
            string operation = "ReceivedPdu";
            // Only multi-part messages (Total > 1) get a "part/total " prefix; for example part 2
            // of 3 is written as "2/3 text".
            string description = (data.Concatenation != null && data.Concatenation.Total > 1) ? data.Concatenation.SequenceNumber.ToString() + "/" + data.Concatenation.Total + " " + data.MessageText : data.MessageText;
            // For multi-part messages the concatenation reference number is stored as messageId so
            // all parts can be grouped; single-part messages store 0.
            int msgId = (data.Concatenation != null && data.Concatenation.Total > 1) ? data.Concatenation.ReferenceNumber : 0;
            // orderId holds the part number, and 1 for a single-part message.
            int orderId = (data.Concatenation != null && data.Concatenation.Total > 1) ? data.Concatenation.SequenceNumber : 1;

            // Response is read without a null check, so this is expected to run after the response
            // has been attached; the gateway column gets the client's SystemID.
            InsertLog(data.Sequence.ToString(), data.Status.ToString(), data.Response.MessageId, operation, data.Client.SystemID, 0, data.DestAddr, data.SourceAddr, description, msgId, orderId);
        }

        /// <summary>
        /// Parametreleri hazırlayıp SmppLog_Insert adlı stored procedürünü çalıştırır.
        /// </summary>
        /// <param name="sequence">Mesajın hangi sirada oldugunu gosterir.</param>
        /// <param name="status">Mesajin status'u</param>
        /// <param name="remoteMessageId">Mesajin id'si</param>
        /// <param name="operation">Yapılan operasyon</param>
        /// <param name="gateway">mesajın oldugu gateway</param>
        /// <param name="connectionId">smppconnectionId operator a baglanilirken dondugu id</param>
        /// <param name="destination">mesajın adresi</param>
        /// <param name="originator">mesajın geldiği numara</param>
        /// <param name="description">Smpp kütühanesinde oluşmus log</param>
        /// <param name="messageId">Systemdeki id</param>
        /// <param name="orderId">systemdeki id</param>
        /// <returns>Ekleme işleminin etkilediği satırların sayısı.</returns>
        private int InsertLog(string sequence, string status, string remoteMessageId, string operation, string gateway, int connectionId, string destination, string originator, string description, int messageId, int orderId)
        {
            // Only Destination and Originator are turned into DBNull when null; the other string
            // parameters are passed as they are.
            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("SmppLog_Insert",
                System.Data.CommandType.StoredProcedure,
                new System.Data.SqlClient.SqlParameter("@Sequence", sequence),
                new System.Data.SqlClient.SqlParameter("@Status", status),
                new System.Data.SqlClient.SqlParameter("@RemoteMsgId", remoteMessageId),
                new System.Data.SqlClient.SqlParameter("@Operation", operation),
                new System.Data.SqlClient.SqlParameter("@Gateway", gateway),
                new System.Data.SqlClient.SqlParameter("@ConnectionId", connectionId),
                new System.Data.SqlClient.SqlParameter("@Destination", destination ?? (object)DBNull.Value),
                new System.Data.SqlClient.SqlParameter("@Originator", originator ?? (object)DBNull.Value),
                new System.Data.SqlClient.SqlParameter("@Description", description),
                new System.Data.SqlClient.SqlParameter("@MessageId", messageId),
                new System.Data.SqlClient.SqlParameter("@OrderId", orderId),
                new System.Data.SqlClient.SqlParameter("@ProcessDate", ProcessTime));

            return result;
        }
    }
}
