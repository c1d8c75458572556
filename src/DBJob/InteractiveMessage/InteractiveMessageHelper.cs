/*
 * Stores interactive SIM messages, their pages and per-recipient results through stored
 * procedures, and sends a stored message as an XML packet to a remote HTTP host.
 * createInteractiveMessage drives the send: it reads the job detail, the message row, its owner
 * and its pages, builds one packet whose parameter list comes from each page in order, then posts
 * the packet once per recipient and hands each response to WriteResponseToDb. While pages are
 * turned into parameters, popupTypeString and the three page counters build up state on the
 * instance, so they are reset at the start of each send. The resulting type code selects the
 * serviceType number. Because that state lives on the instance, one instance should not run two
 * sends at the same time.
 */
using SMSCenter.DbJobCommander.DbJobEnums;
using SMSCenter.SystemClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Xml;

 using SMSCenter.DbJobCommander;
using SMSCenter.Gateway.Formatter;

using SMSCenter.Users;
using SMSCenter.SystemClasses.Address;
using SMSCenter.DatabaseBlock;
using System.IO;
namespace SMSCenter.DBJob.InteractiveMessage
{
    /// <summary>
    /// Serializable together with MarshalByRefObject lets an instance be used by reference across
    /// application-domain or remoting boundaries; every database call below goes through
    /// MainSystem.Context.Databases.System.
    /// </summary>
    [Serializable]
    public class InteractiveMessageHelper : MarshalByRefObject
    {
        /// <summary>
        /// Gonderilecek xml ulasacağı Host addresi (appSetting InteractiveMessageHostAddress, when set)
        /// </summary>
        public static readonly string HostAddress = System.Configuration.ConfigurationManager.AppSettings["InteractiveMessageHostAddress"] ?? "http://service.example/TcellSimInteraktif/TcellSimInteraktif.aspx";

        /// <summary>
        /// Tutulacak sayfa bilgileri, GI-GI ikinci sayfa , DT-DT ikinci sayfa , vs. için kullanılır
        /// </summary>
        private int showTextPage = 0;
        /// <summary>
        /// Counters of ShowText, InputText and MultiSelect pages seen so far in the current send,
        /// together with showTextPage above. Each builder reads its counter after
        /// getParameterListOnePage has incremented it, so the first page of a kind gets no key
        /// suffix and the second gets "2", e.g. TextTBD then TextTBD2.
        /// </summary>
        private int inputTextPage = 0;
        /// <summary>
        /// Incremented only for MultiSelect pages; a MultiSelectCall page leaves it unchanged
        /// because getParameterListOnePage has no branch for it.
        /// </summary>
        private int multiSelectPage = 0;
        /// <summary>
        /// İnteraktif mesajın tipinin tanımları
        /// </summary>
        public Dictionary<string, int> serviceTypeString
        {
            // A new dictionary is built on every read. The keys are the page-type codes that
            // getParameterListOnePage concatenates in page order (DT, GI, SI, SMS), and the values
            // are the numbers sent as serviceType and stored as TcellMetod.
            get
            {
                // Example: pages ShowText, InputText, SmsAnswer produce "DT"+"GI"+"SMS" =
                // "DTGISMS", which maps to 3. A sequence with no entry here, such as a single
                // InputText page ("GI"), is not a key and falls through to the default in
                // createInteractiveMessage.
                return new Dictionary<string, int>()
                    {{"DTGISMS",3},
                     {"DTSISMS",4},
                     {"DTGISISMS",5},
                     {"DTSIGISMS",6},
                     {"DTDTSMS",7},
                     {"DTSMS",11},
                     {"DTGIGISMS",12},
                     {"DTSISISMS",13},
                     {"DTSC",14},
                     {"DTDTSC",15},
                     {"DTDTGISISMS",16},
                     {"DTDTSISMS",17},
                     {"DTDTGISMS",18},
                     {"DTDT",21},
                     {"DTDTDT",22}
                    };

            }
        }
        /// <summary>
        /// T-cell İnteraktif Mesaj bilgileri inter database e kaydedilir
        /// </summary>
        /// <param name="_popupMap"></param>
        /// <returns> Tcell tablosunda kaydedilen alanın Id'si Return edilir</returns>
        public int Message_Create(TcellInteractive _popupMap)
        {
            // ExecuteScalar yields the first column of the first row returned by
            // InteractiveMessage_Create, and Convert.ToInt32 turns it into the id of the new
            // message row. CreateDate and UpdateDate are both stamped with local DateTime.Now at
            // call time.
            return Convert.ToInt32(MainSystem.Context.Databases.System.ExecuteScalar("InteractiveMessage_Create", CommandType.StoredProcedure,
              new SqlParameter[]{
                    new SqlParameter("@UserId",_popupMap.UserId),
                    new SqlParameter("@TurkcellId",_popupMap.TcellId),
                    new SqlParameter("@TcellMetod",_popupMap.TcellMetod),
                    new SqlParameter("@TcellStatusCode",_popupMap.TcellStatusCode),
                    new SqlParameter("@TcellErrorCode",_popupMap.TcellErrorCode),
                    new SqlParameter("@TcellErrorDescription",_popupMap.TcellErrorDescription),
                    new SqlParameter("@MessageStatus",_popupMap.MessageStatus),
                    new SqlParameter("@CreateDate",DateTime.Now),
                    new SqlParameter("@UpdateDate",DateTime.Now)}) );
         }

        /// <summary>
        ///Tcell interaktif mesaj page bilgileri kaydedilir
        /// </summary>
        /// <param name="_popupPageMap"></param>
        /// <returns> Yazılan row' sayısı</returns>
        public int Page_Create(TcellInteractiveDetail _popupPageMap)
        {
            // The whole page map is stored as one XML string produced by
            // InteractiveMessagePageMap.ToXml. Page_Read turns it back with FromXml, so the two
            // must stay in step. The returned count is whatever ExecuteNonQuery reports.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("InteractiveMessageDetail_Create", CommandType.StoredProcedure,
               new SqlParameter[]{new SqlParameter("@InteractiveMessageId",_popupPageMap.InteractiveMessageId),
                                  new SqlParameter("@InteractiveMessageDetail",InteractiveMessagePageMap.ToXml(_popupPageMap.PageMap))});
        }

       
        /// <summary>
        /// Söz konusu Turkcell göndermesi bilgilerini geri döndürür
        /// </summary>
        /// <param name="_interactiveId"> TcellInteractiveMessage Id</param>
        /// <returns></returns>
        public TcellInteractive Message_Read(int _interactiveId)
        {
           // Starts from an empty TcellInteractive, so an id with no row yields an object with
           // default fields (id 0) rather than null. createInteractiveMessage then continues with
           // that empty object.
           TcellInteractive returnData= new TcellInteractive();
            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessage_Read", CommandType.StoredProcedure, CommandBehavior.Default,
                new SqlParameter[]{new SqlParameter("@InteractiveMessageId",_interactiveId)},
                delegate(SqlDataReader reader){
                    // If the procedure returns several rows, each one replaces returnData and the
                    // last wins. Every column is DBNull-checked: missing dates become
                    // DateTime.MinValue, numbers 0, strings empty, and MessageStatus falls back to
                    // Waiting.
                    while(reader.Read())
                    {

                         returnData=new TcellInteractive()
                         {
                             CreateDate=reader["CreateDate"]==DBNull.Value?DateTime.MinValue:(DateTime)reader["CreateDate"],
                             InteractiveMessageId=reader["InteractiveMessageId"]==DBNull.Value?0:(int)reader["InteractiveMessageId"],
                             MessageStatus=reader["MessageStatus"]==DBNull.Value?InteractiveMessageHelper.InteractiveMessageStatus.Waiting:(InteractiveMessageHelper.InteractiveMessageStatus)reader["MessageStatus"],
                             TcellErrorCode=reader["TcellErrorCode"]==DBNull.Value?"":(string)reader["TcellErrorCode"],
                             TcellErrorDescription=reader["TcellErrorDescription"]==DBNull.Value?"":(string)reader["TcellErrorDescription"],
                             TcellId=reader["TurkcellId"]==DBNull.Value?"":(string)reader["TurkcellId"],
                              TcellMetod=reader["TcellMetod"]==DBNull.Value?0:(int)reader["TcellMetod"],
                             TcellStatusCode=reader["TcellStatusCode"]==DBNull.Value?"":(string)reader["TcellStatusCode"],
                             UpdateDate=reader["UpdateDate"]==DBNull.Value?DateTime.MinValue:(DateTime)reader["UpdateDate"],
                             UserId=reader["UserId"]==DBNull.Value?0:(int)reader["UserId"]
                             };
                    }
            });

            return returnData;
        }
        /// <summary>
        /// Reads one page of a user's messages between startDate and endDate. Paging is done inside
        /// the procedure through PageIndex and PageSize, and the total number of matching rows
        /// comes back in TotalCount.
        /// </summary>
        public List<TcellInteractive> MessageList_Read(int _userId,DateTime startDate,DateTime endDate ,int PageIndex, int PageSize, out int TotalCount)
        {
            List<TcellInteractive> returnDataList = new List<TcellInteractive>();
            // An out parameter must be assigned before use, and this 0 is also the input value of
            // the InputOutput @TotalCount parameter.
            TotalCount = 0;
            // Order matters: the total is read back as _SQLParameters[3], so inserting or moving a
            // parameter ahead of @TotalCount would read the wrong value.
            SqlParameter[] _SQLParameters = new SqlParameter[] { 
                        new SqlParameter("@UserId", _userId) {Direction = ParameterDirection.Input},
                        new SqlParameter("@StartDate", startDate) {Direction = ParameterDirection.Input},
                        new SqlParameter("@EndDate", endDate) {Direction = ParameterDirection.Input},
                        new SqlParameter("@TotalCount", TotalCount) {Direction = ParameterDirection.InputOutput},
                        new SqlParameter("@PageIndex", PageIndex) {Direction = ParameterDirection.Input},
                        new SqlParameter("@PageSize", PageSize) {Direction = ParameterDirection.Input}, };
            // Rows are mapped with the same DBNull defaults as Message_Read and appended in the
            // order the procedure returns them; no rows leaves the list empty.
            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessageList_Read", CommandType.StoredProcedure, CommandBehavior.Default,
             _SQLParameters.ToArray(),
                delegate(SqlDataReader reader)
                {
                    while (reader.Read())
                    {
                        TcellInteractive returnData = new TcellInteractive()
                          {
                              CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"],
                              InteractiveMessageId = reader["InteractiveMessageId"] == DBNull.Value ? 0 : (int)reader["InteractiveMessageId"],
                              MessageStatus = reader["MessageStatus"] == DBNull.Value ? InteractiveMessageHelper.InteractiveMessageStatus.Waiting : (InteractiveMessageHelper.InteractiveMessageStatus)reader["MessageStatus"],
                              TcellErrorCode = reader["TcellErrorCode"] == DBNull.Value ? "" : (string)reader["TcellErrorCode"],
                              TcellErrorDescription = reader["TcellErrorDescription"] == DBNull.Value ? "" : (string)reader["TcellErrorDescription"],
                              TcellId = reader["TurkcellId"] == DBNull.Value ? "" : (string)reader["TurkcellId"],
                              TcellMetod = reader["TcellMetod"] == DBNull.Value ? 0 : (int)reader["TcellMetod"],
                              TcellStatusCode = reader["TcellStatusCode"] == DBNull.Value ? "" : (string)reader["TcellStatusCode"],
                              UpdateDate = reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["UpdateDate"],
                              UserId = reader["UserId"] == DBNull.Value ? 0 : (int)reader["UserId"]
                          };
                        returnDataList.Add(returnData);
                    }
                });
            // The output value is read after the reader callback has run. A DBNull total becomes
            // 0; otherwise it is unboxed as int, so the procedure must return an int there.
            TotalCount = _SQLParameters[3].Value == DBNull.Value ? 0 : (int)(_SQLParameters[3].Value);
            return returnDataList;
        }
      

        /// <summary>
        /// İnteraktif Mesajın gondereceği bilgileri update eder.
        /// </summary>
        /// <param name="_interactiveMessage"></param>
        /// <returns></returns>
        public int Message_Update(TcellInteractive _interactiveMessage)
        {
            // Sends the current values along with both InteractiveMessageId and UserId, and stamps
            // UpdateDate with DateTime.Now. WriteResponseToDb calls this once per recipient
            // response with the same object, so each response overwrites the status fields written
            // by the one before.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("InteractiveMessage_Update", CommandType.StoredProcedure,
               new SqlParameter[]{new SqlParameter("@TurkcellId",_interactiveMessage.TcellId),
                                  new SqlParameter("@TcellMetod",_interactiveMessage.TcellMetod),
                                  new SqlParameter("@TcellStatusCode",_interactiveMessage.TcellStatusCode),
                                  new SqlParameter("@TcellErrorDescription",_interactiveMessage.TcellErrorDescription),
                                  new SqlParameter("@MessageStatus",_interactiveMessage.MessageStatus),
                                  new SqlParameter("@UpdateDate",DateTime.Now),
                                  new SqlParameter("@InteractiveMessageId",_interactiveMessage.InteractiveMessageId),
                                  new SqlParameter("@UserId",_interactiveMessage.UserId)});

         }

        /// <summary>
        ///İnteraktif mesaj sayfa bilgilerini okur
        /// </summary>
        /// <param name="_interactiveId"></param>
        /// <returns></returns>
        public List<TcellInteractiveDetail> Page_Read(int _interactiveId)
        {
            //Dönecek veri
            List<TcellInteractiveDetail> _popupPages = new List<TcellInteractiveDetail>();

            // Each row's InteractiveMessageDetail XML is rebuilt into a page map with FromXml. The
            // ids and the XML column are cast without DBNull checks, so every row must have them.
            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessageDetail_Read", CommandType.StoredProcedure, CommandBehavior.Default,
              new SqlParameter[] { new SqlParameter("@InteractiveMessageId", _interactiveId) },
              delegate(SqlDataReader reader)
              {
                  while (reader.Read())
                  {
                      // Pages are added in reader order. createInteractiveMessage relies on that
                      // order for both the parameter list and the type code, e.g. DT then GI gives
                      // "DTGI", while GI then DT gives "GIDT".
                      _popupPages.Add(new TcellInteractiveDetail()
                      {
                          InteractiveDetailId = (int)reader["InteractiveDetailId"],
                          InteractiveMessageId = (int)reader["InteractiveMessageId"],
                          PageMap = InteractiveMessagePageMap.FromXml((string)reader["InteractiveMessageDetail"])
                      }); ;
                  }
              });

            return _popupPages;
        }

        /// <summary>
        /// Interaktif mesajın Path' tutan alanlar olur. Yapılan ankette kullanılan number bilgilerin tutuldugu yer
        /// </summary>
        /// <param name="_recipient"></param>
        /// <returns></returns>
        public int Recipient_Create(TcellInteractiveRecipients _recipient)
        {
            // Inserts one recipient row for a message. WriteResponseToDb fills only
            // InteractiveMessageId, FixedNumber, MessageStatus and TransactionId, so the Answer
            // values sent then are whatever a new TcellInteractiveRecipients holds.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("InteractiveMessageRecipient_Create", CommandType.StoredProcedure,
               new SqlParameter[]{new SqlParameter("@InteractiveMessageId", _recipient.InteractiveMessageId ),
                                        new SqlParameter("@FixedNumber",_recipient.FixedNumber),
                                        new SqlParameter("@Answer1",_recipient.Answer1),
                                        new SqlParameter("@Answer2",_recipient.Answer2),
                                        new SqlParameter("@Answer3",_recipient.Answer3),
                                        new SqlParameter("@Answer4",_recipient.Answer4),
                                        new SqlParameter("@MessageStatus",_recipient.MessageStatus),
                                        new SqlParameter("@TransactionId",_recipient.TransactionId)});
        }

        /// <summary>
        /// Interaktif mesajın Path' tutan alanlar olur. Yapılan ankette kullanılan number bilgilerin tutuldugu yer update eder
        /// </summary>
        /// <param name="_recipient"></param>
        /// <returns></returns>
        public int Recipient_Update(TcellInteractiveRecipients _recipient)
        {
            // Sends the same fields as Recipient_Create plus InteractiveRecipientId, the only
            // value here that Recipient_Create does not pass.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("InteractiveMessageRecipient_Update", CommandType.StoredProcedure,
               new SqlParameter[]{new SqlParameter("@InteractiveMessageId", _recipient.InteractiveMessageId ),
                                        new SqlParameter("@FixedNumber",_recipient.FixedNumber),
                                        new SqlParameter("@Answer1",_recipient.Answer1),
                                        new SqlParameter("@Answer2",_recipient.Answer2),
                                        new SqlParameter("@Answer3",_recipient.Answer3),
                                        new SqlParameter("@Answer4",_recipient.Answer4),
                                        new SqlParameter("@MessageStatus",_recipient.MessageStatus),
                                        new SqlParameter("@InteractiveRecipientId",_recipient.InteractiveRecipientId),
                                        new SqlParameter("@TransactionId",_recipient.TransactionId)
                                    });
        }

        /// <summary>
        /// İnteraktif mesajın Path bilgilerin okunur
        /// </summary>
        /// <param name="interactiveMessageId"> İnteraktif Mesajı Id</param>
        /// <param name="fixedNumber"> Interaktif Mesajı call Number</param>
        /// <returns></returns>
        public TcellInteractiveRecipients Recipient_Read(int interactiveMessageId, string fixedNumber)
        {
            // An empty object is returned when no row matches; with several rows, the last one
            // read fills the fields.
            TcellInteractiveRecipients _recipient = new TcellInteractiveRecipients();

            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessageRecipient_Read", CommandType.StoredProcedure, CommandBehavior.Default,
              new SqlParameter[] { new SqlParameter("@InteractiveMessageId", interactiveMessageId),
                                   new SqlParameter("@FixedNumber",fixedNumber)},
              delegate(SqlDataReader reader)
              {
                  while (reader.Read())
                  {
                      // Every column is cast directly without a DBNull check, so each must be
                      // non-null in the result or the cast throws.
                      _recipient.InteractiveMessageId=(int)reader["InteractiveMessageId"];
                      _recipient.InteractiveRecipientId=(int)reader["InteractiveRecipientId"];
                      _recipient.FixedNumber=(string)reader["FixedNumber"];
                      _recipient.TransactionId=(string)reader["TransactionId"];
                      _recipient.MessageStatus=(string)reader["MessageStatus"];
                      _recipient.Answer1=(string)reader["Answer1"];
                      _recipient.Answer2=(string)reader["Answer2"];
                      _recipient.Answer3=(string)reader["Answer3"];
                      _recipient.Answer4=(string)reader["Answer4"];
                  }
              });

            return _recipient;
        }

        /// <summary>
        /// Interaktif Mesajın Path bilgileri okunur
        /// </summary>
        /// <param name="transactionId"> Tcell tarafından verilen Transaction no</param>
        /// <param name="fixedNumber">Gönderilen mesajın CallNumberı</param>
        /// <returns></returns>
        public TcellInteractiveRecipients Recipient_ReadByTransactionId(string transactionId,string fixedNumber = "")
        {
            // Looks a recipient up by the TransactionId that WriteResponseToDb stored from the
            // service response. fixedNumber defaults to an empty string, which is passed to the
            // procedure as given.
            TcellInteractiveRecipients _recipient = new TcellInteractiveRecipients();

            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessageRecipient_ReadByTransactionId", CommandType.StoredProcedure, CommandBehavior.Default,
              new SqlParameter[] { new SqlParameter("@TransactionId", transactionId),
                                   new SqlParameter("@FixedNumber",fixedNumber)},
              delegate(SqlDataReader reader)
              {
                  // As in Recipient_Read, one object is filled in place, so the last matching row
                  // wins and no match leaves a default object.
                  while (reader.Read())
                  {
                        _recipient.InteractiveMessageId=(int)reader["InteractiveMessageId"];
                        _recipient.InteractiveRecipientId=(int)reader["InteractiveRecipientId"];
                        _recipient.FixedNumber=(string)reader["FixedNumber"];
                        _recipient.TransactionId=(string)reader["TransactionId"];
                        _recipient.MessageStatus = (string)reader["MessageStatus"];
                        _recipient.Answer1=(string)reader["Answer1"];
                        _recipient.Answer2=(string)reader["Answer2"];
                        _recipient.Answer3=(string)reader["Answer3"];
                        _recipient.Answer4=(string)reader["Answer4"];
                  }
              });

            return _recipient;
        }

        /// <summary>
       /// Interaktif Mesajın Path bilgileri liste olarak okunur.
        /// </summary>
        /// <param name="interactiveMessageId"></param>
        /// <returns></returns>
        public List<TcellInteractiveRecipients> Recipient_ReadList(int interactiveMessageId)
        {
            // Unlike the single-row readers, each row here becomes its own object. The list has
            // one entry per recipient row of the message and is empty when there are none.
            List<TcellInteractiveRecipients> _recipientList = new List<TcellInteractiveRecipients>();

            MainSystem.Context.Databases.System.ExecuteReader("InteractiveMessageRecipient_ReadList", CommandType.StoredProcedure, CommandBehavior.Default,
              new SqlParameter[] { new SqlParameter("@InteractiveMessageId", interactiveMessageId) },
              delegate(SqlDataReader reader)
              {
                  while (reader.Read())
                  {
                      _recipientList.Add(new TcellInteractiveRecipients()
                      {
                          InteractiveMessageId = (int)reader["InteractiveMessageId"],
                          InteractiveRecipientId = (int)reader["InteractiveRecipientId"],
                          FixedNumber = (string)reader["FixedNumber"],
                          TransactionId = (string)reader["TransactionId"],
                          MessageStatus = (string)reader["MessageStatus"],
                          Answer1 = (string)reader["Answer1"],
                          Answer2 = (string)reader["Answer2"],
                          Answer3 = (string)reader["Answer3"],
                          Answer4 = (string)reader["Answer4"]
                      });

                  }
              });


            return _recipientList;
        }
        /// <summary>
        /// Varolan paketleri Database okunur ve xml olarak birleştirilerek turkcell'e gönderilir
        /// </summary>
        /// <param name="_dbJobId"></param>
        public void createInteractiveMessage(int _dbJobId)
        {
            // The job detail supplies the message id and the recipient sources. The message row's
            // UserId then selects the user whose credentials go into the packet header and whose
            // id scopes the address lists.
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(_dbJobId);
            TcellInteractive _interactiveMessage = Message_Read(_jobDetail.InteractiveMessageId);
            User _usr = MainSystem.Context.Users.GetUser(_interactiveMessage.UserId);

            // Pages come back in procedure order and are turned into parameters in that order.
            List<TcellInteractiveDetail> _popupPages = Page_Read(_jobDetail.InteractiveMessageId);
           
            // The header template carries the user's credentials as auth attributes; everything
            // built below is appended under /packet/body.
            XmlDocument _packetXmlDocument = PreparePacketHeader(_usr);

            XmlElement _packetXmlBodyElement;
            _packetXmlBodyElement = _packetXmlDocument.SelectSingleNode("/packet/body") as XmlElement;

            //Tcell göndermek için gerekli xml yazılır
            #region XML Yaz
            XmlElement _packetXmlCommandServiceElement = _packetXmlDocument.CreateElement("callSimInteraktiveService");
            // Everything sent lives under callSimInteraktiveService: serviceDomain, parameterList,
            // serviceType and msisdnList, appended in that order.
            _packetXmlBodyElement.AppendChild(_packetXmlCommandServiceElement);

            XmlElement _packetServiceDomainElement = _packetXmlDocument.CreateElement("serviceDomain");
            // serviceDomain carries the fixed text 2 on every send.
            _packetServiceDomainElement.InnerText = "2";
            _packetXmlCommandServiceElement.AppendChild(_packetServiceDomainElement);

            XmlElement _packetParameterList = _packetXmlDocument.CreateElement("parameterList");
            _packetXmlCommandServiceElement.AppendChild(_packetParameterList);

            // The page counters and the type code are instance state left over from any earlier
            // send on this instance, so they are cleared here before the pages are walked.
            showTextPage = 0;
            inputTextPage = 0;
            multiSelectPage = 0;
            popupTypeString = "";

            foreach (TcellInteractiveDetail _popupPage in _popupPages)
            {
                // Each page contributes its key/value elements and, as a side effect, appends its
                // type code to popupTypeString and advances its own counter.
                foreach (XmlElement element in getParameterListOnePage(_popupPage, _packetXmlDocument))
                {
                    _packetParameterList.AppendChild(element);
                }
            }

            XmlElement _packetServiceType = _packetXmlDocument.CreateElement("serviceType");
            // Looks the accumulated code up in serviceTypeString. For an unknown code,
            // FirstOrDefault yields a default KeyValuePair whose Value is 0, so serviceType
            // becomes "0" and TcellMetod 0. Example: ShowText then SmsAnswer gives "DTSMS", i.e.
            // 11.
            _packetServiceType.InnerText = serviceTypeString.FirstOrDefault(x => x.Key == popupTypeString).Value.ToString();
            _interactiveMessage.TcellMetod = serviceTypeString.FirstOrDefault(x => x.Key == popupTypeString).Value;
            // The message is marked Sent before any HTTP call. This same object is written back by
            // WriteResponseToDb after each response, carrying the TcellMetod set here.
            _interactiveMessage.MessageStatus = InteractiveMessageStatus.Sent;
            _packetXmlCommandServiceElement.AppendChild(_packetServiceType);

            XmlElement _packetMsisdnList = _packetXmlDocument.CreateElement("msisdnList");
            // msisdnList starts empty. The recipient loop puts a single msisdn element into it and
            // reuses that element for every later recipient.
            _packetXmlCommandServiceElement.AppendChild(_packetMsisdnList);
            #endregion

            // Recipients arrive already formatted and de-duplicated. An empty list means nothing
            // is posted and no response is written.
            List<string> _recipientList = getRecipientList(_jobDetail, _usr);
            int counting = 0;
            // counting only separates the first recipient from the rest; it is never used as a
            // count.
            foreach (string _recipient in _recipientList)
            {
                // Only the first recipient creates the msisdn element; later ones overwrite its
                // text. Each post therefore carries one number with identical parameters. Example:
                // for recipients A and B, the first post sends A and the second sends the same
                // packet with B.
                if (counting == 0)
                {
                    counting++;

                    XmlElement _packetMsisdn = _packetXmlDocument.CreateElement("msisdn");
                    _packetMsisdn.InnerText = _recipient;
                    _packetMsisdnList.AppendChild(_packetMsisdn);

                    // A new WebClient is created for each recipient.
                    WebClient webClient = new WebClient();
                    // UploadString posts the serialized packet as the request body and returns the
                    // response text. A failing request throws out of this loop, so recipients
                    // after it are not sent.
                    string response = webClient.UploadString(HostAddress, _packetXmlDocument.OuterXml);
                    WriteResponseToDb(response, _interactiveMessage);
                }
                else
                {
                    // SelectNodes(...)[0] is the msisdn element created for the first recipient.
                    _packetXmlDocument.SelectNodes("/packet/body/callSimInteraktiveService/msisdnList/msisdn")[0].InnerText = _recipient;

                    WebClient webClient = new WebClient();
                    string response = webClient.UploadString(HostAddress, _packetXmlDocument.OuterXml);
                    WriteResponseToDb(response, _interactiveMessage);
                }
            }
        }

        /// <summary>
        /// Servisten dönen cevabı işler ve veritabanına yazar
        /// </summary>
        /// <param name="_xml"></param>
        /// <param name="_interactiveMessage"></param>
        protected void WriteResponseToDb(string _xml, TcellInteractive _interactiveMessage)
        {
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver keeps the parser from fetching external resources referenced by
            // the response.
            doc.XmlResolver = null;
            doc.LoadXml(_xml);
            // The root element must carry a type attribute; if it is absent, Attributes["type"] is
            // null and reading Value throws. An error response updates the message and returns
            // without creating a recipient row.
            if (doc.DocumentElement.Attributes["type"].Value == "error")
            {
                // Both the error code and description nodes must exist, since InnerText is read
                // straight from SelectSingleNode's result.
                _interactiveMessage.TcellErrorCode = doc.SelectSingleNode("/packet/error/code").InnerText;
                _interactiveMessage.TcellErrorDescription = doc.SelectSingleNode("/packet/error/description").InnerText;
                Message_Update(_interactiveMessage);
                return;
            }
            // For a non-error response the status code node must exist. It is saved on the message
            // first, and only then is a recipient row created.
            _interactiveMessage.TcellStatusCode = doc.SelectSingleNode("/packet/callSimInteraktiveService/simInteraktifOutputResult/statusCode").InnerText;

            Message_Update(_interactiveMessage);

            TcellInteractiveRecipients _recipients = new TcellInteractiveRecipients();

            _recipients.InteractiveMessageId = _interactiveMessage.InteractiveMessageId;
            // SelectSingleNode takes the first match, so only the first key and the first value of
            // the output parameters are stored, as FixedNumber and MessageStatus.
            _recipients.FixedNumber = doc.SelectSingleNode("/packet/callSimInteraktiveService/simInteraktifOutputParameters/keys/key").InnerText;
            _recipients.MessageStatus = doc.SelectSingleNode("/packet/callSimInteraktiveService/simInteraktifOutputParameters/values/value").InnerText;
            // The transactionId saved here is what Recipient_ReadByTransactionId later searches
            // by.
            _recipients.TransactionId = doc.SelectSingleNode("/packet/callSimInteraktiveService/transactionId").InnerText;

            // The new row is tied to the message only through InteractiveMessageId;
            // Recipient_ReadList returns these rows for one message.
            Recipient_Create(_recipients);
        }

        /// <summary>
        /// Tcell firmasına gönderilecek paketi oluşturur
        /// </summary>
        /// <param name="_popupPage"></param>
        /// <param name="_xmlDocument"></param>
        /// <returns></returns>
        protected List<XmlElement> getParameterListOnePage(TcellInteractiveDetail _popupPage, XmlDocument _xmlDocument)
        {
            // PopupType picks one builder, and the code appended to popupTypeString is the key
            // later looked up in serviceTypeString. A MultiSelectCall page, or any other value,
            // matches no branch, so it adds neither parameters nor code.
            List<XmlElement> returnXmlItem = new List<XmlElement>();
            if (_popupPage.PageMap.PopupType == EDbJobPopupPage.ShowText)
            {
                // Counters are advanced before the builder runs, because the builder reads them to
                // form the key suffix.
                showTextPage++;
                popupTypeString += "DT";
                returnXmlItem = getShowTextPage(_popupPage, _xmlDocument);
            }
            else if (_popupPage.PageMap.PopupType == EDbJobPopupPage.InputText)
            {
                inputTextPage++;
                popupTypeString += "GI";
                returnXmlItem = getInputTextPage(_popupPage, _xmlDocument);
            }
            else if (_popupPage.PageMap.PopupType == EDbJobPopupPage.SmsAnswer)
            {
                // SmsAnswer pages have no counter, so every SMS page uses the same unsuffixed
                // keys.
                popupTypeString += "SMS";
                returnXmlItem = getSmsPage(_popupPage, _xmlDocument);
            }
            else if (_popupPage.PageMap.PopupType == EDbJobPopupPage.MultiSelect)
            {
                multiSelectPage++;
                popupTypeString += "SI";
                returnXmlItem = getMultiSelectPage(_popupPage, _xmlDocument);
            }
            // An empty list comes back when no branch matched.
            return returnXmlItem;
        }


        /// <summary>
        /// Turkcel gönderilecek xml ' de multiselect sayfaları oluşturulur
        /// </summary>
        /// <param name="_popupPage"></param>
        /// <param name="_xmlDocument"></param>
        /// <returns></returns>
        protected List<XmlElement> getMultiSelectPage(TcellInteractiveDetail _popupPage, XmlDocument _xmlDocument)
        {

            // The suffix is empty for the first MultiSelect page and equals the counter from the
            // second on: SIText, then SIText2, SIText3.
            string pageNumber = "";
            if (multiSelectPage > 1)
            {
                pageNumber = multiSelectPage.ToString();
            }

            // Elements are created from the packet document so they can be appended to it. They
            // stay detached until createInteractiveMessage adds them under parameterList.
            List<XmlElement> returnXmlItem = new List<XmlElement>();

            XmlElement singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            XmlElement packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "SIText" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            XmlElement packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.ViewText;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //Header Text end

            //Select Key start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "SIOptionList" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            // Options is sent unchanged, while OptionsValue is rewritten below for the next
            // parameter.
            packetValueElement.InnerText = _popupPage.PageMap.Options;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //Select Key end

            //Select Value start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "SIOptionSMSTextList" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            string multiSelectOutput = "";
            // OptionsValue must not be null. An empty string splits into one empty entry and
            // produces "_M_".
            List<string> oldOptions = _popupPage.PageMap.OptionsValue.Split(';').ToList();
            foreach (string _multiSelectOption in oldOptions)
            {
                // Each option gets the _M_ suffix, and entries are rejoined with ';'. The
                // emptiness test works as a first-entry check because every appended entry adds
                // _M_. Example: "Yes;No" becomes "Yes_M_;No_M_".
                if (string.IsNullOrEmpty(multiSelectOutput))
                {
                    multiSelectOutput += _multiSelectOption + "_M_";
                }
                else
                {
                    multiSelectOutput += ";" + _multiSelectOption + "_M_";
                }

            }

            // The rewritten list goes out as SIOptionSMSTextList, next to the unchanged
            // SIOptionList.
            packetValueElement.InnerText = multiSelectOutput;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //Select Value end
            return returnXmlItem;

        }

        /// <summary>
        /// Sms paketi oluşturulur
        /// </summary>
        /// <param name="_popupPage"></param>
        /// <param name="_xmlDocument"></param>
        /// <returns></returns>
        protected List<XmlElement> getSmsPage(TcellInteractiveDetail _popupPage, XmlDocument _xmlDocument)
        {
            List<XmlElement> returnXmlItem = new List<XmlElement>();

            XmlElement singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            XmlElement packetKeyElement = _xmlDocument.CreateElement("key");
            // SMS page keys carry no page suffix; the page's ViewText is sent as SMSAlphaId.
            packetKeyElement.InnerText = "SMSAlphaId";
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            XmlElement packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.ViewText;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);

            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "SMSDestination";
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            // Parentheses, spaces and hyphens are stripped from CallNumber, e.g. "(123) 456-78 90"
            // becomes "1234567890". Other characters such as '+' or '.' are kept, and a null
            // CallNumber would throw.
            packetValueElement.InnerText = _popupPage.PageMap.CallNumber.Replace("(", "").Replace(")", "")
                               .Replace(" ", "").Replace("-", "");
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            return returnXmlItem;
        }

        /// <summary>
        /// Input text
        /// </summary>
        /// <param name="_popupPage"></param>
        /// <param name="_xmlDocument"></param>
        /// <returns></returns>
        protected List<XmlElement> getInputTextPage(TcellInteractiveDetail _popupPage, XmlDocument _xmlDocument)
        {

            // Same suffix rule as the other counted pages: GIText for the first InputText page,
            // GIText2 for the second.
            string pageNumber = "";
            if (inputTextPage > 1)
            {
                pageNumber = inputTextPage.ToString();
            }

            List<XmlElement> returnXmlItem = new List<XmlElement>();

            XmlElement singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            XmlElement packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "GIText" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            XmlElement packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.ViewText;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //Header Text end

            //setInputType start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "GIFormat" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            // InputTextType, InputTextMinChar and InputTextMaxChar are sent as the text stored in
            // the page map, with no parsing or range check here.
            packetValueElement.InnerText = _popupPage.PageMap.InputTextType;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //setInputType end

            //setInputTypeMinChar start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "GIMinLength" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.InputTextMinChar;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //setInputTypeMinChar end

            //setInputTypeMaxChar start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "GIMaxLength" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.InputTextMaxChar;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //setInputTypeMaxChar end

            //SmsAfterInput start
            singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "GIAfterSMSText" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            packetValueElement = _xmlDocument.CreateElement("value");
            // GIAfterSMSText always carries the literal _M_, the same marker appended to each
            // multi-select option value.
            packetValueElement.InnerText = "_M_";
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);
            //SmsAfterInput end
            return returnXmlItem;


        }

        /// <summary>
        /// Show Text paketi oluşturulur
        /// </summary>
        /// <param name="_popupPage"></param>
        /// <param name="_xmlDocument"></param>
        /// <returns></returns>
        protected List<XmlElement> getShowTextPage(TcellInteractiveDetail _popupPage, XmlDocument _xmlDocument)
        {
            // The first ShowText page uses TextTBD, the second TextTBD2, and so on.
            string pageNumber = "";
            if (showTextPage > 1)
            {
                pageNumber = showTextPage.ToString();
            }

            List<XmlElement> returnXmlItem = new List<XmlElement>();

            XmlElement singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
            //key
            XmlElement packetKeyElement = _xmlDocument.CreateElement("key");
            packetKeyElement.InnerText = "TextTBD" + pageNumber;
            singleParameterElement.AppendChild(packetKeyElement);
            //value
            XmlElement packetValueElement = _xmlDocument.CreateElement("value");
            packetValueElement.InnerText = _popupPage.PageMap.ViewText;
            singleParameterElement.AppendChild(packetValueElement);

            returnXmlItem.Add(singleParameterElement);

            // The SMSText parameter, with the same suffix, is added only when the page has a
            // non-empty SMSText. Otherwise the page yields just its TextTBD parameter.
            if (!string.IsNullOrEmpty(_popupPage.PageMap.SMSText))
            {
                singleParameterElement = _xmlDocument.CreateElement("simInteraktifParameter");
                returnXmlItem.Add(singleParameterElement);
                //key
                packetKeyElement = _xmlDocument.CreateElement("key");
                packetKeyElement.InnerText = "SMSText" + pageNumber;
                singleParameterElement.AppendChild(packetKeyElement);
                //value
                packetValueElement = _xmlDocument.CreateElement("value");
                packetValueElement.InnerText = _popupPage.PageMap.SMSText;
                singleParameterElement.AppendChild(packetValueElement);
                returnXmlItem.Add(singleParameterElement);
            }

            return returnXmlItem;
        }

        /// <summary>
        /// Gönderilecek üyelerin listesi
        /// </summary>
        /// <param name="_jobDetail"></param>
        /// <param name="_usr"></param>
        /// <returns></returns>

        protected List<string> getRecipientList(DBJobDetail _jobDetail, User _usr)
        {
            // The GsmFormatter normalises each number with FixAddress for the sending user before
            // it is compared and kept.
            IFormatter _formatter = MainSystem.Context.Gateway.Formatters.GetFormatter("GsmFormatter");

            List<string> _recipientList = new List<string>();

            //Adres dosyasından okunacakları alma
            if (_jobDetail.RecipientType == EDbJobDetailRecipientType.Mixed
                || _jobDetail.RecipientType == EDbJobDetailRecipientType.RecipientFromFile)
            {
                // Mixed turns on all three sources. They are read in a fixed order (file, address
                // lists, typed input), which also sets the order of the sends. The file source is
                // read only when RecipientFromFilePath is non-empty, while the data itself comes
                // through RecipientFromFileDefiner.
                if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
                {
                    DataTable _dataTable = OleDbSqlServerProvider.GetAllData(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
                    List<string> _columns = new List<string>();
                    for (int i = 0; i < _dataTable.Columns.Count; i++)
                    {
                        _columns.Add(_dataTable.Columns[i].ColumnName);
                    }
                    foreach (DataRow _dataRow in _dataTable.Rows)
                    {
                        // MobilePhoneMapValue names the column holding the phone number; ToString
                        // turns a DBNull cell into an empty string before formatting.
                        string _address = _formatter.FixAddress(_usr, _dataRow[_jobDetail.RecipientFromFileMap.MobilePhoneMapValue].ToString());
                        // The first two characters of the formatted address are dropped, and the
                        // remainder serves as both the de-duplication key and the value sent. A
                        // formatted address shorter than two characters would make Substring
                        // throw. Contains scans the whole list, so de-duplication grows
                        // quadratically with the recipient count.
                        if (!_recipientList.Contains(_address.Substring(2)))
                        {
                            _recipientList.Add(_address.Substring(2));
                        }
                    }
                }
            }

            //Adres defterinden okunacakları alma
            if (_jobDetail.RecipientType == EDbJobDetailRecipientType.Mixed
                || _jobDetail.RecipientType == EDbJobDetailRecipientType.RecipientFromList)
            {
                foreach (int _listId in _jobDetail.RecipientFromList)
                {
                    // Each list is fetched for the sending user's id. Numbers already taken from
                    // the file or from an earlier list are skipped.
                    foreach (AddressListRecipient _item in MainSystem.Context.AddressListManager.AddressListRecipient_GetListByListId(_listId, _usr.UserId))
                    {
                        string _address = _formatter.FixAddress(_usr, _item.MobilePhone);
                        if (!_recipientList.Contains(_address.Substring(2)))
                        {
                            _recipientList.Add(_address.Substring(2));
                        }
                    }
                }
            }

            //Dışarıdan girileni okuma
            if (_jobDetail.RecipientType == EDbJobDetailRecipientType.Mixed
                || _jobDetail.RecipientType == EDbJobDetailRecipientType.RecipientFromInput)
            {
                // Typed input is a ';'-separated string, and null or empty input gives no
                // recipients. Example: "a;b;a" yields a and b once each after formatting.
                foreach (string _recipient in string.IsNullOrEmpty(_jobDetail.RecipientFromInput) ? new List<string>() : _jobDetail.RecipientFromInput.Split(';').Select(n => n).ToList())
                {

                    // Typed numbers go through the same FixAddress and two-character trim as the
                    // other sources, so a number already taken from a file or list is not added
                    // again.
                    string _address = _formatter.FixAddress(_usr, _recipient);
                    if (!_recipientList.Contains(_address.Substring(2)))
                    {
                        _recipientList.Add(_address.Substring(2));
                    }
                }

            }
            return _recipientList;
        }

        /// <summary>
        /// Paket göndermek için Header Oluşturulur
        /// </summary>
        /// <param name="sendingUser"></param>
        /// <returns></returns>
        protected XmlDocument PreparePacketHeader(User sendingUser)
        {
            XmlDocument _packetXmlDocument = new XmlDocument();
            // The template fixes the packet shape: header/auth for the credentials and an empty
            // body that createInteractiveMessage fills.
            _packetXmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n                <packet version=\"1.0\">\r\n                    <header>\r\n                        <auth />\r\n                    </header>\r\n                    <body>\r\n                    </body>\r\n                </packet>");
            XmlElement _packetXmlHeaderAuthElement = (XmlElement)_packetXmlDocument.SelectSingleNode("/packet/header/auth");
            // UserHint becomes the userName attribute and Password the password attribute, so
            // every packet carries the sending user's credentials in its header.
            _packetXmlHeaderAuthElement.SetAttribute("userName", sendingUser.UserHint);
            _packetXmlHeaderAuthElement.SetAttribute("password", sendingUser.Password);
            return _packetXmlDocument;
        }

        /// <summary>
        /// İnteraktif mesajın pageList' teki türlerini bulmak için mesajın tipinin tutuldugu değişken
        /// </summary>
        private string popupTypeString = "";

        #region enumlar
        /// <summary>
        /// Stored as a number in MessageStatus; Message_Read casts the column back, and Waiting is
        /// the fallback for DBNull.
        /// </summary>
        public enum InteractiveMessageStatus
        {
            Draft=1,
            Waiting=2,
            Sent=3
        }

        /// <summary>
        /// These values are compared against PageMap.PopupType. MultiSelectCall has no case in
        /// getParameterListOnePage, so such pages contribute nothing to the packet.
        /// </summary>
        public enum EDbJobPopupPage
        {
            ShowText = 1,
            InputText = 2,
            MultiSelect = 3,
            MultiSelectCall = 4,
            SmsAnswer = 5
        }
        #endregion
    }
}
