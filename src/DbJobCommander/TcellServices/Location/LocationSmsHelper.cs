/*
 * Runs a location-based SMS campaign job. It keeps a message record in SQL Server through stored
 * procedures and drives four service clients (Authentication, Msisdn, Campaign and KristalQuery),
 * each of which exchanges a TSO_DATA object made of name/value attributes and nested named lists.
 * CreateLocationSms is the main path: it loads the stored message, gets a session, gathers
 * recipients from typed input, address lists and an imported file, then normalises them and sends
 * them in batches of 300 to a local recipients table and to the Msisdn service. It then counts the
 * numbers, registers the campaign and saves the outcome. Every service call counts as successful
 * only when TSOresult.statusCode is "0"; otherwise the status, error code and description are
 * copied onto the LocationSmsMap that most public methods take and return. The session id from
 * getSession must be on the map before any Msisdn or Campaign call, because each of those sends it
 * as SESSION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SMSCenter.Users.Configs;
using System.Data;
using System.Data.OleDb;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses;
using SMSCenter.DatabaseBlock;

namespace SMSCenter.DbJobCommander.TcellServices.Location
{
    /// <summary>
    /// Derives from MarshalByRefObject, so a caller in another application domain works through a
    /// proxy to one instance. Per-job state travels in the LocationSmsMap and settings arguments
    /// rather than in instance fields; the class's only field is static.
    /// </summary>
    [Serializable]
    public class LocationSmsHelper : MarshalByRefObject
    {
        /// <summary>
        /// Shared by every instance of the class; it is built once, on the first read of
        /// LocationSmsErrorList, and reused after that.
        /// </summary>
        private static Dictionary<string, string> _locationSmsErrorList;

        /// <summary>
        /// Inserts a new message row for the map's user and recipient list, stamped with the local
        /// time, and returns the same map object with MessageId filled in. Later steps
        /// (Message_Read, InsertArea, Message_Update) all locate the record by that id.
        /// </summary>
        public LocationSmsMap Message_Create(LocationSmsMap _locationSmsMap)
        {
            object _id = MainSystem.Context.Databases.System.ExecuteScalar("TcellLocationSms_Create", CommandType.StoredProcedure,
                new SqlParameter("@UserId", _locationSmsMap.UserId),
                new SqlParameter("@MsisdnListId", _locationSmsMap.MsisdnListId),
                new SqlParameter("@CreateDate", DateTime.Now)
                );

            // The scalar is parsed from its text, so the procedure must return an
            // integer-formatted value; anything else makes int.Parse throw FormatException.
            _locationSmsMap.MessageId = int.Parse(_id.ToString());

            return _locationSmsMap;
        }

        /// <summary>
        /// Builds a fresh map from the stored message row and then from its area rows. If the
        /// procedure returns no rows, the map holds only MessageId and default values. If it
        /// returns several rows, each one overwrites the previous, so the last row wins.
        /// </summary>
        public LocationSmsMap Message_Read(int _messageId)
        {
            LocationSmsMap _locationSmsMap = new LocationSmsMap();
            _locationSmsMap.MessageId = _messageId;

            MainSystem.Context.Databases.System.ExecuteReader("TcellLocationSms_Read", CommandType.StoredProcedure, CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@MessageId", _locationSmsMap.MessageId) },
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        // Cast with no DBNull check, so a null UserId column makes the unboxing
                        // throw InvalidCastException.
                        _locationSmsMap.UserId = (int)_reader["UserId"];
                        // Nullable text columns become an empty string rather than null, so the
                        // IsNullOrEmpty checks in createLocationSms and editLocationSms treat a
                        // missing value and an empty one alike.
                        _locationSmsMap.CampaignId = _reader["CampaignId"] == DBNull.Value ? "" : _reader["CampaignId"].ToString();
                        _locationSmsMap.MsisdnListId = _reader["MsisdnListId"] == DBNull.Value ? 0 : (int)_reader["MsisdnListId"];
                        _locationSmsMap.MsisdnCount = _reader["MsisdnCount"] == DBNull.Value ? "" : _reader["MsisdnCount"].ToString();
                        _locationSmsMap.MaxMsisdnCount = _reader["MaxMsisdnCount"] == DBNull.Value ? "" : _reader["MaxMsisdnCount"].ToString();
                        _locationSmsMap.SenderName = _reader["SenderName"] == DBNull.Value ? "" : _reader["SenderName"].ToString();
                        _locationSmsMap.SmsText = _reader["SmsText"] == DBNull.Value ? "" : _reader["SmsText"].ToString();
                        _locationSmsMap.DayHourInterval = _reader["DayHourInterval"] == DBNull.Value ? "" : _reader["DayHourInterval"].ToString();
                        // A null date becomes DateTime's default value, and createLocationSms
                        // formats and sends it like any other date.
                        _locationSmsMap.StartDate = (System.DateTime)(_reader["StartDate"] != DBNull.Value ? _reader["StartDate"] : new DateTime());
                        _locationSmsMap.StopDate = (System.DateTime)(_reader["StopDate"] != DBNull.Value ? _reader["StopDate"] : new DateTime());
                        // A null CampaignType falls back to GALATA and a null AreaType to All.
                        // Non-null values are unboxed straight to the enums, so the cast succeeds
                        // only when the column's boxed type matches the enum's underlying type.
                        _locationSmsMap.CampaignType = _reader["CampaignType"] == DBNull.Value ? ELocationSmsCampaignType.GALATA : (ELocationSmsCampaignType)_reader["CampaignType"];
                        _locationSmsMap.AreaType = _reader["AreaType"] == DBNull.Value ? ELocationSmsAreaType.All : (ELocationSmsAreaType)_reader["AreaType"];
                        _locationSmsMap.ErrorCode = _reader["ErrorCode"] == DBNull.Value ? "" : _reader["ErrorCode"].ToString();
                        _locationSmsMap.ErrorDescription = _reader["ErrorDescription"] == DBNull.Value ? "" : _reader["ErrorDescription"].ToString();
                    }
                });

            // Areas are stored in their own table. ReadArea returns a separate map, and only its
            // AreaList is kept here.
            _locationSmsMap.AreaList = ReadArea(_locationSmsMap.MessageId).AreaList;

            return _locationSmsMap;
        }

        /// <summary>
        /// Writes the editable fields back by MessageId and returns the count that the data layer
        /// reports. UserId, MsisdnId, SessionId and StatusCode are not sent, so none of them is
        /// persisted by this call. The enums are sent as ints, the form that Message_Read casts
        /// back.
        /// </summary>
        public int Message_Update(LocationSmsMap _locationSmsMap)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("TcellLocaionSms_Update", CommandType.StoredProcedure,
                new SqlParameter("@MessageId", _locationSmsMap.MessageId),
                new SqlParameter("@CampaignId", _locationSmsMap.CampaignId),
                new SqlParameter("@MsisdnListId", _locationSmsMap.MsisdnListId),
                new SqlParameter("@MsisdnCount", _locationSmsMap.MsisdnCount),
                new SqlParameter("@MaxMsisdnCount", _locationSmsMap.MaxMsisdnCount),
                new SqlParameter("@SenderName", _locationSmsMap.SenderName),
                new SqlParameter("@SmsText", _locationSmsMap.SmsText),
                new SqlParameter("@DayHourInterval", _locationSmsMap.DayHourInterval),
                new SqlParameter("@StartDate", _locationSmsMap.StartDate),
                new SqlParameter("@StopDate", _locationSmsMap.StopDate),
                new SqlParameter("@CampaignType", (int)_locationSmsMap.CampaignType),
                new SqlParameter("@AreaType", (int)_locationSmsMap.AreaType),
                new SqlParameter("@ErrorCode", _locationSmsMap.ErrorCode),
                new SqlParameter("@ErrorDescription", _locationSmsMap.ErrorDescription)
                );
        }

        /// <summary>
        /// Stores each area as one row holding its XML form from LocationSmsArea.ToXml, which
        /// ReadArea parses back with FromXml. Each call adds one row per area and nothing here
        /// removes earlier rows. An empty AreaList makes no calls, and a null one throws
        /// NullReferenceException in the foreach.
        /// </summary>
        public LocationSmsMap InsertArea(LocationSmsMap _locationSmsMap)
        {
            foreach (LocationSmsArea _area in _locationSmsMap.AreaList)
            {
                MainSystem.Context.Databases.System.ExecuteNonQuery("TcellLocationSms_InsertArea", CommandType.StoredProcedure,
                   new SqlParameter("@MessageId", _locationSmsMap.MessageId),
                   new SqlParameter("@Area", LocationSmsArea.ToXml(_area))
                   );
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Returns a new map whose only filled member is AreaList. The list starts empty, so a
        /// message with no area rows gives an empty list rather than null.
        /// </summary>
        public LocationSmsMap ReadArea(int _messageId)
        {
            LocationSmsMap _locationSmsMap = new LocationSmsMap();
            _locationSmsMap.AreaList = new List<LocationSmsArea>();

            MainSystem.Context.Databases.System.ExecuteReader("TcellLocationSms_ReadArea", CommandType.StoredProcedure, CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@MessageId", _messageId) },
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        // One area per row, kept in the order the procedure returns the rows.
                        _locationSmsMap.AreaList.Add(LocationSmsArea.FromXml(_reader["Area"].ToString()));
                    }
                });

            return _locationSmsMap;
        }

        /// <summary>
        /// Asks the database for the next recipient-list identifiers for the user. MsisdnListId
        /// tags the rows in the local recipients table, and MsisdnId becomes the MSISDN_ID sent to
        /// the services. With no rows the object keeps its initial values; with several rows the
        /// last one wins.
        /// </summary>
        private LocationSmsMsisdnList getNextMsisdn(int _userId)
        {
            LocationSmsMsisdnList _msisdnList = new LocationSmsMsisdnList();

            MainSystem.Context.Databases.System.ExecuteReader("TcellLocationSms_NextMsisdnListId", CommandType.StoredProcedure, CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@UserId", _userId) },
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                    {
                        _msisdnList.MsisdnListId = (int)_reader["MsisdnListId"];
                        _msisdnList.UserId = (int)_reader["UserId"];
                        _msisdnList.MsisdnId = (int)_reader["MsisdnId"];
                        _msisdnList.MsisdnListName = _reader["MsisdnListName"] == DBNull.Value ? "" : (string)_reader["MsisdnListName"];
                    }
                });

            return _msisdnList;
        }

        /// <summary>
        /// Bulk-loads the map's current MsisdnList into the recipients table, one row per number,
        /// each tagged with the map's MsisdnListId. Each call appends only the batch it is given.
        /// </summary>
        private void insertRecipientToMsisdnList(LocationSmsMap _locationSms)
        {
            DataTable _table = new DataTable();
            _table.Columns.Add("MsisdnListId", typeof(int));
            _table.Columns.Add("Recipient", typeof(string));

            // TableName is also used below as the SqlBulkCopy destination, and the
            // schema-qualified name is passed through unchanged.
            _table.TableName = "dbo.TcellLocationSmsRecipients";

            foreach (string str in _locationSms.MsisdnList)
            {
                _table.Rows.Add(_locationSms.MsisdnListId, str);
            }

            // SqlBulkCopy opens its own connection from the connection string, and the using block
            // disposes it once WriteToServer returns or throws.
            using (SqlBulkCopy _copy = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                _copy.DestinationTableName = _table.TableName;

                // Columns are mapped by name, so the destination table must have columns named
                // MsisdnListId and Recipient.
                foreach (DataColumn _column in _table.Columns)
                {
                    _copy.ColumnMappings.Add(_column.ToString(), _column.ToString());
                }

                _copy.WriteToServer(_table);
            } //using
        }

        #region KristalQuery

        /// <summary>
        /// Queries the areas available to the settings' LbsUser for the map's AreaType. On a
        /// non-zero status only the status and error fields are set, and AreaList keeps its earlier
        /// value. On success AreaList is replaced by the areas returned.
        /// </summary>
        public LocationSmsMap getLocations(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA _kristalData = new SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA();

            // AREA_TYPE is sent as the enum's integer value written as text, not as the enum name.
            SMSCenter.TurkcellLocationServices.KristalQuery.attribute[] _attList = new SMSCenter.TurkcellLocationServices.KristalQuery.attribute[]
            {
                newKristalAttribute("USER", _lbsUser.LbsUser),
                newKristalAttribute("AREA_TYPE", ((int)_locationSmsMap.AreaType).ToString())
            };

            _kristalData.TSOattributes = new SMSCenter.TurkcellLocationServices.KristalQuery.TSOattributes();
            _kristalData.TSOattributes.attribute = _attList;

            SMSCenter.TurkcellLocationServices.KristalQuery.KristalQueryAreaClient _kristal = new SMSCenter.TurkcellLocationServices.KristalQuery.KristalQueryAreaClient();
            _kristal.Open();
            // process takes the request by ref, and the reply, including TSOresult, is read back
            // from the same _kristalData variable. Every client call in this class follows this
            // Open, call, Close pattern.
            _kristal.process(ref _kristalData);
            _kristal.Close();

            // Status "0" is the success value; every other status is handled as a failure, here
            // and in each other service call in this class.
            if (_kristalData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _kristalData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _kristalData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _kristalData.TSOresult.errorDescription;
            }
            else
            {
                _locationSmsMap = loadLocationAttributes(_locationSmsMap, _kristalData);
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Sets AreaType to All on the caller's map before building the request, so the caller's
        /// AreaType is changed as a side effect. Unlike getLocations, a failed call returns an
        /// empty dictionary and records no error details anywhere.
        /// </summary>
        public Dictionary<string, LocationSmsArea> getLocationsDictionary(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            _locationSmsMap.AreaType = ELocationSmsAreaType.All;

            Dictionary<string, LocationSmsArea> resultList = new Dictionary<string, LocationSmsArea>();

            SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA _kristalData = new SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA();

            SMSCenter.TurkcellLocationServices.KristalQuery.attribute[] _attList = new SMSCenter.TurkcellLocationServices.KristalQuery.attribute[]
            {
                newKristalAttribute("USER", _lbsUser.LbsUser),
                newKristalAttribute("AREA_TYPE", ((int)_locationSmsMap.AreaType).ToString())
            };

            _kristalData.TSOattributes = new SMSCenter.TurkcellLocationServices.KristalQuery.TSOattributes();
            _kristalData.TSOattributes.attribute = _attList;

            SMSCenter.TurkcellLocationServices.KristalQuery.KristalQueryAreaClient _kristal = new SMSCenter.TurkcellLocationServices.KristalQuery.KristalQueryAreaClient();
            _kristal.Open();
            _kristal.process(ref _kristalData);
            _kristal.Close();

            if (_kristalData.TSOresult.statusCode == "0")
            {
                // The result is keyed by area name; the overload below shows what happens when
                // names repeat.
                resultList = loadLocationAttributes(_kristalData);
            }

            return resultList;
        }

        /// <summary>
        /// Each service proxy has its own attribute type, so KristalQuery, Authentication, Msisdn
        /// and Campaign each get their own identical name/value factory.
        /// </summary>
        private SMSCenter.TurkcellLocationServices.KristalQuery.attribute newKristalAttribute(string _attName, string _attValue)
        {
            return new SMSCenter.TurkcellLocationServices.KristalQuery.attribute { name = _attName, value = _attValue };
        }

        #endregion

        #region Authentication

        /// <summary>
        /// Authenticates with the service user, password and product id from the user settings. On
        /// success it stores the returned session id on the map; on failure SessionId is left as it
        /// was and only the status and error fields change.
        /// </summary>
        public LocationSmsMap getSession(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Authentication.TSO_DATA _authData = new SMSCenter.TurkcellLocationServices.Authentication.TSO_DATA();

            SMSCenter.TurkcellLocationServices.Authentication.attribute[] _attList = new SMSCenter.TurkcellLocationServices.Authentication.attribute[]
            {
                newAuthAttribute("USERNAME", _lbsUser.ServiceUser),
                newAuthAttribute("PASSWORD", _lbsUser.ServicePassword),
                newAuthAttribute("PRODUCT_ID", _lbsUser.ProductId)
            };

            _authData.TSOattributes = new SMSCenter.TurkcellLocationServices.Authentication.TSOattributes();
            _authData.TSOattributes.attribute = _attList;

            SMSCenter.TurkcellLocationServices.Authentication.AuthenticationWsClient _auth = new SMSCenter.TurkcellLocationServices.Authentication.AuthenticationWsClient();
            _auth.Open();
            _auth.authenticate(ref _authData);
            _auth.Close();

            if (_authData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _authData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _authData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _authData.TSOresult.errorDescription;
            }
            else
            {
                // The return value is not reassigned because loadAuthAttributes changes the same
                // map object it is given.
                loadAuthAttributes(_locationSmsMap, _authData);
            }

            return _locationSmsMap;
        }

        private SMSCenter.TurkcellLocationServices.Authentication.attribute newAuthAttribute(string _attName, string _attValue)
        {
            return new SMSCenter.TurkcellLocationServices.Authentication.attribute { name = _attName, value = _attValue };
        }

        #endregion

        #region Msisdn

        /// <summary>
        /// Uploads the map's current MsisdnList to the Msisdn service under the map's MsisdnId and
        /// session. Success changes nothing on the map. Failure overwrites the status and error
        /// fields, and a later successful batch does not clear them.
        /// </summary>
        public LocationSmsMap loadMsisdnToMsisdnId(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Msisdn.TSO_DATA _msisdnData = new SMSCenter.TurkcellLocationServices.Msisdn.TSO_DATA();

            SMSCenter.TurkcellLocationServices.Msisdn.list _msisdnList = new SMSCenter.TurkcellLocationServices.Msisdn.list();
            _msisdnList.name = "MSISDN_LIST";
            // The numbers go into one list named MSISDN_LIST, each as an attribute that carries
            // only a value and no name.
            _msisdnList.attribute = newMsisdnList(_locationSmsMap.MsisdnList);

            SMSCenter.TurkcellLocationServices.Msisdn.attribute[] _attList = new SMSCenter.TurkcellLocationServices.Msisdn.attribute[]
            {
                newMsisdnAttribute("SESSION_ID", _locationSmsMap.SessionId),
                newMsisdnAttribute("VARIANT_ID", _lbsUser.VariantId),
                newMsisdnAttribute("MSISDN_ID", _locationSmsMap.MsisdnId)
            };

            SMSCenter.TurkcellLocationServices.Msisdn.TSOattributes _TSOattributes = new SMSCenter.TurkcellLocationServices.Msisdn.TSOattributes();
            _TSOattributes.attribute = _attList;

            // TSOattributes.list is an array of named lists; this request holds just the one
            // MSISDN_LIST.
            SMSCenter.TurkcellLocationServices.Msisdn.list[] _listOfList = new SMSCenter.TurkcellLocationServices.Msisdn.list[] { _msisdnList };
            _TSOattributes.list = _listOfList;

            _msisdnData.TSOattributes = _TSOattributes;

            SMSCenter.TurkcellLocationServices.Msisdn.MsisdnWsClient _msisdn = new SMSCenter.TurkcellLocationServices.Msisdn.MsisdnWsClient();
            _msisdn.Open();
            _msisdn.uploadMsisdn(ref _msisdnData);
            _msisdn.Close();

            if (_msisdnData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _msisdnData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _msisdnData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _msisdnData.TSOresult.errorDescription;
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Asks the service how many numbers are stored under MsisdnId for this session. On
        /// success, loadMsisdnAttributes stores the answer as text in MsisdnCount.
        /// createLocationSms uses that value when MaxMsisdnCount is empty or "0", so this call must
        /// come after every upload.
        /// </summary>
        public LocationSmsMap countMsisdnByMsisdnId(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Msisdn.TSO_DATA _msisdnData = new SMSCenter.TurkcellLocationServices.Msisdn.TSO_DATA();

            SMSCenter.TurkcellLocationServices.Msisdn.attribute[] _attList = new SMSCenter.TurkcellLocationServices.Msisdn.attribute[]
            {
                newMsisdnAttribute("SESSION_ID", _locationSmsMap.SessionId),
                newMsisdnAttribute("VARIANT_ID", _lbsUser.VariantId),
                newMsisdnAttribute("MSISDN_ID", _locationSmsMap.MsisdnId)
            };

            _msisdnData.TSOattributes = new SMSCenter.TurkcellLocationServices.Msisdn.TSOattributes();
            _msisdnData.TSOattributes.attribute = _attList;

            SMSCenter.TurkcellLocationServices.Msisdn.MsisdnWsClient _msisdn = new SMSCenter.TurkcellLocationServices.Msisdn.MsisdnWsClient();
            _msisdn.Open();
            _msisdn.getMsisdnCount(ref _msisdnData);
            _msisdn.Close();

            if (_msisdnData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _msisdnData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _msisdnData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _msisdnData.TSOresult.errorDescription;
            }
            else
            {
                _locationSmsMap = loadMsisdnAttributes(_locationSmsMap, _msisdnData);
            }

            return _locationSmsMap;
        }

        private SMSCenter.TurkcellLocationServices.Msisdn.attribute newMsisdnAttribute(string _attName, string _attValue)
        {
            return new SMSCenter.TurkcellLocationServices.Msisdn.attribute { name = _attName, value = _attValue };
        }

        /// <summary>
        /// Wraps each number as a nameless attribute, keeping the input order; an empty list gives
        /// an empty array.
        /// </summary>
        private SMSCenter.TurkcellLocationServices.Msisdn.attribute[] newMsisdnList(List<string> _attValue)
        {
            List<SMSCenter.TurkcellLocationServices.Msisdn.attribute> _returnList = new List<SMSCenter.TurkcellLocationServices.Msisdn.attribute>();

            foreach (string _att in _attValue)
            {
                SMSCenter.TurkcellLocationServices.Msisdn.attribute _new1 = new SMSCenter.TurkcellLocationServices.Msisdn.attribute { value = _att };

                _returnList.Add(_new1);
            }

            return _returnList.ToArray();
        }

        #endregion

        #region Campaign

        /// <summary>
        /// Registers the campaign with the Campaign service, using the map's fields plus the user's
        /// VariantId and ShortCode. On success the reply is parsed back into the map, which sets
        /// CampaignId among other fields.
        /// </summary>
        public LocationSmsMap createLocationSms(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            // GALATATLC is sent as "GALATA+TLC"; every other campaign type is sent as its enum
            // name.
            string _campaignType = _locationSmsMap.CampaignType == ELocationSmsCampaignType.GALATATLC ? "GALATA+TLC" : _locationSmsMap.CampaignType.ToString();

            SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA _campaignData = new SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA();

            _campaignData.TSOattributes = new SMSCenter.TurkcellLocationServices.Campaign.TSOattributes();
            List<SMSCenter.TurkcellLocationServices.Campaign.attribute> _attList = new List<SMSCenter.TurkcellLocationServices.Campaign.attribute>();
            _attList.Add(newCampaignAttribute("SESSION_ID", _locationSmsMap.SessionId));
            // An empty or "0" MaxMsisdnCount is replaced by the counted MsisdnCount. For example,
            // MaxMsisdnCount "0" with MsisdnCount "1250" sends "1250", while MaxMsisdnCount "500"
            // sends "500" whatever the count.
            _attList.Add(newCampaignAttribute("MAX_MSISDN_COUNT", (string.IsNullOrEmpty(_locationSmsMap.MaxMsisdnCount) || _locationSmsMap.MaxMsisdnCount == "0") ? _locationSmsMap.MsisdnCount : _locationSmsMap.MaxMsisdnCount));
            // Dates are sent to the minute in yyyyMMddHHmm form, so seconds are dropped.
            // loadMessageAttributes parses replies with the same pattern.
            _attList.Add(newCampaignAttribute("START_DATE", _locationSmsMap.StartDate.ToString("yyyyMMddHHmm")));
            _attList.Add(newCampaignAttribute("STOP_DATE", _locationSmsMap.StopDate.ToString("yyyyMMddHHmm")));
            _attList.Add(newCampaignAttribute("CAMPAIGN_TYPE", _campaignType));
            _attList.Add(newCampaignAttribute("VARIANT_ID", _lbsUser.VariantId));
            _attList.Add(newCampaignAttribute("ALPHANUMERIC", _locationSmsMap.SenderName));
            _attList.Add(newCampaignAttribute("SHORT_CODE", _lbsUser.ShortCode));
            _attList.Add(newCampaignAttribute("SMS_TEXT", _locationSmsMap.SmsText));
            // DAY_HOUR_INTERVAL is optional: a null or empty value leaves the attribute out
            // instead of sending an empty string.
            if (!string.IsNullOrEmpty(_locationSmsMap.DayHourInterval))
            {
                _attList.Add(newCampaignAttribute("DAY_HOUR_INTERVAL", _locationSmsMap.DayHourInterval));
            }
            _attList.Add(newCampaignAttribute("MSISDN_ID", _locationSmsMap.MsisdnId));
            _campaignData.TSOattributes.attribute = _attList.ToArray();

            List<SMSCenter.TurkcellLocationServices.Campaign.list> _areaList = new List<SMSCenter.TurkcellLocationServices.Campaign.list>();

            // Each area becomes a list named AREA holding its AREA_ID and AREA_TYPE; the area name
            // is not sent. A null AreaList throws NullReferenceException in the foreach.
            foreach (LocationSmsArea _locationArea in _locationSmsMap.AreaList)
            {
                SMSCenter.TurkcellLocationServices.Campaign.list _area = new SMSCenter.TurkcellLocationServices.Campaign.list();
                _area.name = "AREA";
                List<SMSCenter.TurkcellLocationServices.Campaign.attribute> _att = new List<SMSCenter.TurkcellLocationServices.Campaign.attribute>();
                _att.Add(newCampaignAttribute("AREA_ID", _locationArea.AreaId));
                _att.Add(newCampaignAttribute("AREA_TYPE", _locationArea.AreaType));
                _area.attribute = _att.ToArray();
                _areaList.Add(_area);
            }

            // list1 holds child lists, so the request has two levels: one AREA_LIST containing one
            // AREA per area, the same shape that loadMessageAttributes reads from replies. An
            // empty AreaList still sends an AREA_LIST, just with no children.
            SMSCenter.TurkcellLocationServices.Campaign.list _areaLast = new SMSCenter.TurkcellLocationServices.Campaign.list();
            _areaLast.name = "AREA_LIST";
            _areaLast.list1 = _areaList.ToArray();
            SMSCenter.TurkcellLocationServices.Campaign.list[] _areaListArray = new SMSCenter.TurkcellLocationServices.Campaign.list[] { _areaLast };
            _campaignData.TSOattributes.list = _areaListArray;

            SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient _campaign = new SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient();
            _campaign.Open();
            _campaign.registerCampaign(ref _campaignData);
            _campaign.Close();

            if (_campaignData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _campaignData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _campaignData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _campaignData.TSOresult.errorDescription;
            }
            else
            {
                // loadMessageAttributes also writes VariantId and ShortCode onto _lbsUser, so the
                // caller's settings object can change here.
                _locationSmsMap = loadMessageAttributes(_locationSmsMap, _campaignData, _lbsUser);
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Fetches a registered campaign by CampaignId. On success it overwrites the map's campaign
        /// fields and AreaList from the reply, and VariantId and ShortCode on the settings object.
        /// </summary>
        public LocationSmsMap readLocationSms(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA _campaignData = new SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA();

            List<SMSCenter.TurkcellLocationServices.Campaign.attribute> _attList = new List<SMSCenter.TurkcellLocationServices.Campaign.attribute>();
            _attList.Add(newCampaignAttribute("SESSION_ID", _locationSmsMap.SessionId));
            _attList.Add(newCampaignAttribute("CAMPAIGN_ID", _locationSmsMap.CampaignId));
            _attList.Add(newCampaignAttribute("VARIANT_ID", _lbsUser.VariantId));

            _campaignData.TSOattributes = new SMSCenter.TurkcellLocationServices.Campaign.TSOattributes();
            _campaignData.TSOattributes.attribute = _attList.ToArray();

            SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient _campaign = new SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient();
            _campaign.Open();
            _campaign.readCampaign(ref _campaignData);
            _campaign.Close();

            if (_campaignData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _campaignData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _campaignData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _campaignData.TSOresult.errorDescription;
            }
            else
            {
                _locationSmsMap = loadMessageAttributes(_locationSmsMap, _campaignData, _lbsUser);
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Sends new dates, limit, text and the optional day/hour interval for an existing
        /// CampaignId. Unlike createLocationSms, MaxMsisdnCount is sent as it is, with no fallback
        /// to MsisdnCount, and a successful reply is not read back into the map.
        /// </summary>
        public LocationSmsMap editLocationSms(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA _campaignData = new SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA();

            List<SMSCenter.TurkcellLocationServices.Campaign.attribute> _attList = new List<SMSCenter.TurkcellLocationServices.Campaign.attribute>();
            _attList.Add(newCampaignAttribute("SESSION_ID", _locationSmsMap.SessionId));
            _attList.Add(newCampaignAttribute("CAMPAIGN_ID", _locationSmsMap.CampaignId));
            _attList.Add(newCampaignAttribute("VARIANT_ID", _lbsUser.VariantId));
            // Same minute-precision format as createLocationSms; the service receives no seconds.
            _attList.Add(newCampaignAttribute("START_DATE", _locationSmsMap.StartDate.ToString("yyyyMMddHHmm")));
            _attList.Add(newCampaignAttribute("STOP_DATE", _locationSmsMap.StopDate.ToString("yyyyMMddHHmm")));
            _attList.Add(newCampaignAttribute("MAX_MSISDN_COUNT", _locationSmsMap.MaxMsisdnCount));
            _attList.Add(newCampaignAttribute("SMS_TEXT", _locationSmsMap.SmsText));
            if (!string.IsNullOrEmpty(_locationSmsMap.DayHourInterval))
            {
                _attList.Add(newCampaignAttribute("DAY_HOUR_INTERVAL", _locationSmsMap.DayHourInterval));
            }
            _campaignData.TSOattributes = new SMSCenter.TurkcellLocationServices.Campaign.TSOattributes();
            _campaignData.TSOattributes.attribute = _attList.ToArray();

            SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient _campaign = new SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient();
            _campaign.Open();
            _campaign.editCampaign(ref _campaignData);
            _campaign.Close();

            if (_campaignData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _campaignData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _campaignData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _campaignData.TSOresult.errorDescription;
            }

            return _locationSmsMap;
        }

        /// <summary>
        /// Deletes the campaign identified by CampaignId. Success leaves the map untouched, so
        /// CampaignId keeps its value until the caller changes it.
        /// </summary>
        public LocationSmsMap deleteLocationSms(LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA _campaignData = new SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA();

            List<SMSCenter.TurkcellLocationServices.Campaign.attribute> _attList = new List<SMSCenter.TurkcellLocationServices.Campaign.attribute>();
            _attList.Add(newCampaignAttribute("SESSION_ID", _locationSmsMap.SessionId));
            _attList.Add(newCampaignAttribute("CAMPAIGN_ID", _locationSmsMap.CampaignId));
            _attList.Add(newCampaignAttribute("VARIANT_ID", _lbsUser.VariantId));

            _campaignData.TSOattributes = new SMSCenter.TurkcellLocationServices.Campaign.TSOattributes();
            _campaignData.TSOattributes.attribute = _attList.ToArray();

            SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient _campaign = new SMSCenter.TurkcellLocationServices.Campaign.CampaignWsClient();
            _campaign.Open();
            _campaign.deleteCampaign(ref _campaignData);
            _campaign.Close();

            if (_campaignData.TSOresult.statusCode != "0")
            {
                _locationSmsMap.StatusCode = _campaignData.TSOresult.statusCode;
                _locationSmsMap.ErrorCode = _campaignData.TSOresult.errorCode;
                _locationSmsMap.ErrorDescription = _campaignData.TSOresult.errorDescription;
            }

            return _locationSmsMap;
        }

        private SMSCenter.TurkcellLocationServices.Campaign.attribute newCampaignAttribute(string _attName, string _attValue)
        {
            return new SMSCenter.TurkcellLocationServices.Campaign.attribute { name = _attName, value = _attValue };
        }

        #endregion

        #region Locations

        #region Authentication

        /// <summary>
        /// Only SESSION_ID is taken from the reply and every other attribute is ignored. If the
        /// name appears more than once the last value wins; if it is absent, SessionId keeps its
        /// old value.
        /// </summary>
        private LocationSmsMap loadAuthAttributes(LocationSmsMap _locationSmsMap, SMSCenter.TurkcellLocationServices.Authentication.TSO_DATA _authData)
        {
            foreach (var att in _authData.TSOattributes.attribute)
            {
                if (att.name == "SESSION_ID")
                {
                    _locationSmsMap.SessionId = att.value;
                }
            }

            return _locationSmsMap;
        }

        #endregion

        #region KristalQuery

        /// <summary>
        /// Rebuilds AreaList from every list named AREA_LIST in the reply, flattening their
        /// children in order. A child missing an attribute leaves that field as an empty string,
        /// and unknown attribute names are ignored. The earlier AreaList is replaced even when no
        /// AREA_LIST is present, which leaves an empty list.
        /// </summary>
        private LocationSmsMap loadLocationAttributes(LocationSmsMap _locationSmsMap, SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA _krsData)
        {
            List<LocationSmsArea> returnList = new List<LocationSmsArea>();

            foreach (var list in _krsData.TSOattributes.list)
            {
                if (list.name == "AREA_LIST")
                {
                    // Each child list is one area; its attributes may come in any order because
                    // they are matched by name.
                    foreach (var innerList in list.list1)
                    {
                        string _areaId = "";
                        string _areaName = "";
                        string _areaType = "";

                        foreach (var att in innerList.attribute)
                        {
                            switch (att.name)
                            {
                                case "AREA_ID":
                                    _areaId = att.value;
                                    break;
                                case "AREA_NAME":
                                    _areaName = att.value;
                                    break;
                                case "AREA_TYPE":
                                    _areaType = att.value;
                                    break;
                            }
                        }
                        LocationSmsArea _area = new LocationSmsArea(_areaId, _areaName, _areaType);
                        returnList.Add(_area);
                    }
                }
            }

            _locationSmsMap.AreaList = returnList;
            return _locationSmsMap;
        }

        /// <summary>
        /// Parses areas exactly like the overload above but keys them by area name. Dictionary.Add
        /// throws ArgumentException when two areas share a name, and every area without an
        /// AREA_NAME uses the same key, so two such areas also throw.
        /// </summary>
        private Dictionary<string, LocationSmsArea> loadLocationAttributes(SMSCenter.TurkcellLocationServices.KristalQuery.TSO_DATA _krsData)
        {
            Dictionary<string, LocationSmsArea> returnList = new Dictionary<string, LocationSmsArea>();

            foreach (var list in _krsData.TSOattributes.list)
            {
                if (list.name == "AREA_LIST")
                {
                    foreach (var innerList in list.list1)
                    {
                        string _areaId = "";
                        string _areaName = "";
                        string _areaType = "";

                        foreach (var att in innerList.attribute)
                        {
                            switch (att.name)
                            {
                                case "AREA_ID":
                                    _areaId = att.value;
                                    break;
                                case "AREA_NAME":
                                    _areaName = att.value;
                                    break;
                                case "AREA_TYPE":
                                    _areaType = att.value;
                                    break;
                            }
                        }
                        LocationSmsArea _area = new LocationSmsArea(_areaId, _areaName, _areaType);
                        // A later area never replaces an earlier one with the same name; the Add
                        // call throws instead.
                        returnList.Add(_areaName, _area);
                    }
                }
            }

            return returnList;
        }

        #endregion

        #region Msisdn

        /// <summary>
        /// Takes only MSISDN_COUNT from the reply and stores the raw string; nothing checks that it
        /// is numeric.
        /// </summary>
        private LocationSmsMap loadMsisdnAttributes(LocationSmsMap _locationSmsMap, SMSCenter.TurkcellLocationServices.Msisdn.TSO_DATA _msisdnData)
        {
            foreach (var att in _msisdnData.TSOattributes.attribute)
            {
                if (att.name == "MSISDN_COUNT")
                {
                    _locationSmsMap.MsisdnCount = att.value;
                }
            }

            return _locationSmsMap;
        }

        #endregion

        #region Campaign

        /// <summary>
        /// Copies the campaign attributes of a Campaign reply onto the map, and VARIANT_ID and
        /// SHORT_CODE onto the settings object. Attributes absent from the reply leave their fields
        /// as they were, except AreaList, which is always rebuilt.
        /// </summary>
        private LocationSmsMap loadMessageAttributes(LocationSmsMap _locationSmsMap, SMSCenter.TurkcellLocationServices.Campaign.TSO_DATA _campaignData, UserSettingsTcellLocationSms _lbsUser)
        {
            foreach (var att in _campaignData.TSOattributes.attribute)
            {
                switch (att.name)
                {
                    case "CAMPAIGN_ID":
                        _locationSmsMap.CampaignId = att.value;
                        break;
                    case "MAX_MSISDN_COUNT":
                        _locationSmsMap.MaxMsisdnCount = att.value;
                        break;
                    case "MSISDN_ID":
                        _locationSmsMap.MsisdnId = att.value;
                        break;
                    case "START_DATE":
                        // ParseExact with the invariant culture throws FormatException unless the
                        // value exactly matches yyyyMMddHHmm, the twelve-digit form
                        // createLocationSms and editLocationSms send.
                        _locationSmsMap.StartDate = DateTime.ParseExact(att.value, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "STOP_DATE":
                        _locationSmsMap.StopDate = DateTime.ParseExact(att.value, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "CAMPAIGN_TYPE":
                        _locationSmsMap.CampaignType = convertToCampaignType(att.value);
                        break;
                    case "VARIANT_ID":
                        // This writes into the caller's settings object, not into the map.
                        _lbsUser.VariantId = att.value;
                        break;
                    case "ALPHANUMERIC":
                        _locationSmsMap.SenderName = att.value;
                        break;
                    case "SHORT_CODE":
                        _lbsUser.ShortCode = att.value;
                        break;
                    case "SMS_TEXT":
                        _locationSmsMap.SmsText = att.value;
                        break;
                    case "DAY_HOUR_INTERVAL":
                        _locationSmsMap.DayHourInterval = att.value;
                        break;
                }
            }

            // Areas are parsed as in loadLocationAttributes, and AreaList is replaced even when
            // the reply carries no AREA_LIST, leaving it empty.
            List<LocationSmsArea> returnList = new List<LocationSmsArea>();

            foreach (var list in _campaignData.TSOattributes.list)
            {
                if (list.name == "AREA_LIST")
                {
                    foreach (var innerList in list.list1)
                    {
                        string _areaId = "";
                        string _areaName = "";
                        string _areaType = "";

                        foreach (var att in innerList.attribute)
                        {
                            switch (att.name)
                            {
                                case "AREA_ID":
                                    _areaId = att.value;
                                    break;
                                case "AREA_NAME":
                                    _areaName = att.value;
                                    break;
                                case "AREA_TYPE":
                                    _areaType = att.value;
                                    break;
                            }
                        }
                        LocationSmsArea _area = new LocationSmsArea(_areaId, _areaName, _areaType);
                        returnList.Add(_area);
                    }
                }
            }

            _locationSmsMap.AreaList = returnList;
            return _locationSmsMap;
        }

        /// <summary>
        /// Maps reply text to the enum. Any value not listed, including the "GALATA+TLC" spelling
        /// that createLocationSms sends, falls to the default and yields GALATATLC.
        /// </summary>
        private ELocationSmsCampaignType convertToCampaignType(string campaignType)
        {
            switch (campaignType)
            {
                case "GALATA":
                    return ELocationSmsCampaignType.GALATA;
                case "TLC":
                    return ELocationSmsCampaignType.TLC;
                case "GALATATLC":
                    return ELocationSmsCampaignType.GALATATLC;
                default:
                    return ELocationSmsCampaignType.GALATATLC;
            }
        }

        #endregion

        #endregion

        #region Function Calls

        /// <summary>
        /// Lazily builds a lookup from service error codes to display messages. The keys are
        /// strings, the same type as the ErrorCode field that the service calls fill. The codes are
        /// grouped by hundreds; the -1300, -1400 and -1500 blocks carry the Msisdn, Campaign and
        /// Kristal prefixes in their messages.
        /// </summary>
        public Dictionary<string, string> LocationSmsErrorList
        {
            get
            {
                if (_locationSmsErrorList == null)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so every code
                    // added here must be unique. Messages may repeat, as -1104 and -1105 do.
                    _locationSmsErrorList = new Dictionary<string, string>();

                    _locationSmsErrorList.Add("-1000", "Tanımsız Session");

                    _locationSmsErrorList.Add("-1001", "Kullanıcı Adı ya da Şifre Hatalı");
                    _locationSmsErrorList.Add("-1002", "Hatalı VariantId");

                    _locationSmsErrorList.Add("-1100", "Genel Variant Hatası");
                    _locationSmsErrorList.Add("-1101", "Hatalı VariantId");
                    _locationSmsErrorList.Add("-1102", "VariantId Boş");
                    _locationSmsErrorList.Add("-1103", "Tanımsız VariantId");
                    _locationSmsErrorList.Add("-1104", "Mesaj Gönderim Yetkisi Yok");
                    _locationSmsErrorList.Add("-1105", "Mesaj Gönderim Yetkisi Yok");
                    _locationSmsErrorList.Add("-1106", "VariantId Yok");
                    _locationSmsErrorList.Add("-1107", "VariantId Zaten Mevcut");
                    _locationSmsErrorList.Add("-1108", "VariantId'ye Tanımlı Kampanya Var");

                    _locationSmsErrorList.Add("-1200", "Genel Giriş Hatası");
                    _locationSmsErrorList.Add("-1201", "Giriş - Hatalı Data");
                    _locationSmsErrorList.Add("-1202", "Kullanıcı Adı Boş");
                    _locationSmsErrorList.Add("-1203", "Şifre Boş");
                    _locationSmsErrorList.Add("-1204", "ProductId Boş");
                    _locationSmsErrorList.Add("-1205", "Tanımsız ProductId");

                    _locationSmsErrorList.Add("-1300", "Genel Msisdn Yükleme Hatası");
                    _locationSmsErrorList.Add("-1301", "Genel Msisdn Count Hatası");
                    _locationSmsErrorList.Add("-1302", "Msisdn Yükleme - Hatalı Data");
                    _locationSmsErrorList.Add("-1303", "Msisdn Count - Hatalı Data");
                    _locationSmsErrorList.Add("-1304", "Msisdn - SessionId Boş");
                    _locationSmsErrorList.Add("-1305", "Msisdn - VariantId Boş");
                    _locationSmsErrorList.Add("-1306", "Msisdn - MsisdnId Boş");
                    _locationSmsErrorList.Add("-1307", "Msisdn - Tanımsız MsisdnId");
                    _locationSmsErrorList.Add("-1308", "Msisdn - MsisdnList Boş");
                    _locationSmsErrorList.Add("-1309", "Msisdn - MsisdnList Limit Aşımı");
                    _locationSmsErrorList.Add("-1310", "Msisdn - MsisdnList İçerisinde Tanımsız Numara");
                    _locationSmsErrorList.Add("-1311", "Msisdn - Geçersiz VariantId");
                    _locationSmsErrorList.Add("-1312", "Msisdn - MsisdnId Başka Bir Kampanyada Kullanılıyor");
                    _locationSmsErrorList.Add("-1313", "Msisdn - Msisdn Yok");
                    _locationSmsErrorList.Add("-1314", "Msisdn - Bölme Hatası");
                    _locationSmsErrorList.Add("-1315", "Msisdn - MsisdnId Çok Uzun");

                    // The Campaign block runs without gaps from -1400 to -1454.
                    _locationSmsErrorList.Add("-1400", "Campaign - Kampanya Tanımlama Genel Hata");
                    _locationSmsErrorList.Add("-1401", "Campaign - Kampanya Okuma Genel Hata");
                    _locationSmsErrorList.Add("-1402", "Campaign - Kampanya Güncelleme Genel Hata");
                    _locationSmsErrorList.Add("-1403", "Campaign - Kampanya Silme Genel Hata");
                    _locationSmsErrorList.Add("-1404", "Campaign - Hatalı Data");
                    _locationSmsErrorList.Add("-1405", "Campaign - SessionId Boş");
                    _locationSmsErrorList.Add("-1406", "Campaign - Maksimum Gönderici Adeti Boş ya da Rakamsal Değil");
                    _locationSmsErrorList.Add("-1407", "Campaign - Maksimum Gönderici Adeti Pozitif Bir Rakam Değil");
                    _locationSmsErrorList.Add("-1408", "Campaign - Başlangıç Tarihi Boş ya da Formata Uygun Değil");
                    _locationSmsErrorList.Add("-1409", "Campaign - Bitiş Tarihi Boş ya da Formata Uygun Değil");
                    _locationSmsErrorList.Add("-1410", "Campaign - Kampanya Tipi Boş");
                    _locationSmsErrorList.Add("-1411", "Campaign - VariantId Boş");
                    _locationSmsErrorList.Add("-1412", "Campaign - Gönderici Adı Boş");
                    _locationSmsErrorList.Add("-1413", "Campaign - Kısa Numara Boş ya da Rakamsal Değil");
                    _locationSmsErrorList.Add("-1414", "Campaign - Kısa Numara Pozitif Rakam Değil");
                    _locationSmsErrorList.Add("-1415", "Campaign - Mesaj İçeriği Boş");
                    _locationSmsErrorList.Add("-1416", "Campaign - MsisdnId Boş");
                    _locationSmsErrorList.Add("-1417", "Campaign - Lokasyon Listesi Boş");
                    _locationSmsErrorList.Add("-1418", "Campaign - Lokasyon Listesinde Çok Fazla Lokasyon Bulunmakta");
                    _locationSmsErrorList.Add("-1419", "Campaign - LokasyonId Boş");
                    _locationSmsErrorList.Add("-1420", "Campaign - LokasyonId Pozitif Bir Rakam Değil");
                    _locationSmsErrorList.Add("-1421", "Campaign - Lokasyon Tipi Boş");
                    _locationSmsErrorList.Add("-1422", "Campaign - Lokasyon Tipi Rakamsal Değil");
                    _locationSmsErrorList.Add("-1423", "Campaign - KampanyaId Boş");
                    _locationSmsErrorList.Add("-1424", "Campaign - KampanyaId Rakamsal Değil");
                    _locationSmsErrorList.Add("-1425", "Campaign - Lokasyon Listesinde Tekrarlanan Lokasyonlar Var");
                    _locationSmsErrorList.Add("-1426", "Campaign - Tanımsız Kampanya Tipi");
                    _locationSmsErrorList.Add("-1427", "Campaign - Başlangıç Tarihi Sistem Tarihinden Küçük Olamaz");
                    _locationSmsErrorList.Add("-1428", "Campaign - Bitiş Tarihi Sistem Tarihinden Küçük Olamaz");
                    _locationSmsErrorList.Add("-1429", "Campaign - Bitiş Tarihi Başlangıç Tarihinden Küçük Olamaz");
                    _locationSmsErrorList.Add("-1430", "Campaign - Tanımsız VariantId");
                    _locationSmsErrorList.Add("-1431", "Campaign - Mesaj İçeriği Çok Uzun");
                    _locationSmsErrorList.Add("-1432", "Campaign - Gün/Saat Sınırlaması Boş");
                    _locationSmsErrorList.Add("-1433", "Campaign - Geçersiz Gün/Saat Sınırlaması Formatı");
                    _locationSmsErrorList.Add("-1434", "Campaign - Gün/Saat Sınırlaması İçerisinde Başlangıç Saati Bitiş Saatinden Daha Büyük Değerler Var");
                    _locationSmsErrorList.Add("-1435", "Campaign - Gün/Saat Sınırlaması İçerisinde Aynı Günler Mevcut");
                    _locationSmsErrorList.Add("-1436", "Campaign - Gün/Saat Sınırlaması Mesaj İletim Saatleri Aralığında Değil");
                    _locationSmsErrorList.Add("-1437", "Campaign - MsisdnId Bulunamadı");
                    _locationSmsErrorList.Add("-1438", "Campaign - Geçersiz Kısa Numara");
                    _locationSmsErrorList.Add("-1439", "Campaign - Geçersiz VariantId");
                    _locationSmsErrorList.Add("-1440", "Campaign - Geçersiz Gönderici Adı");
                    _locationSmsErrorList.Add("-1441", "Campaign - Kristal Kayıt Hatası");
                    _locationSmsErrorList.Add("-1442", "Campaign - Tanımsız Kristal Kayıt Hatası");
                    _locationSmsErrorList.Add("-1443", "Campaign - KampanyaId Üretme Hatası");
                    _locationSmsErrorList.Add("-1444", "Campaign - KampanyaId Ekleme Hatası");
                    _locationSmsErrorList.Add("-1445", "Campaign - KampanyaId Eklerken Log Hatası");
                    _locationSmsErrorList.Add("-1446", "Campaign - Msisdn Detay Tablosu Bölüm Oluşturma Hatası");
                    _locationSmsErrorList.Add("-1447", "Campaign - Msisdn Detay Tablosu Ekleme Hatası");
                    _locationSmsErrorList.Add("-1448", "Campaign - Kampanya Bulunamadı");
                    _locationSmsErrorList.Add("-1449", "Campaign - Doğrulanmamış ProductId");
                    _locationSmsErrorList.Add("-1450", "Campaign - Doğrulanmamış VariantId");
                    _locationSmsErrorList.Add("-1451", "Campaign - Kristal Yükleme Hatası");
                    _locationSmsErrorList.Add("-1452", "Campaign - Kristal Yüklemede Tanımsız Hata");
                    _locationSmsErrorList.Add("-1453", "Campaign - Kristal Silme Hatası");
                    _locationSmsErrorList.Add("-1454", "Campaign - Kristal Silmede Tanımsız Hata");

                    // The Kristal block runs without gaps from -1500 to -1519.
                    _locationSmsErrorList.Add("-1500", "Kristal - Genel Lokasyon Hatası");
                    _locationSmsErrorList.Add("-1501", "Kristal - Hatalı Data");
                    _locationSmsErrorList.Add("-1502", "Kristal - LokasyonId Boş");
                    _locationSmsErrorList.Add("-1503", "Kristal - LokasyonId Pozitif Değer Değil");
                    _locationSmsErrorList.Add("-1504", "Kristal - VariantId Boş");
                    _locationSmsErrorList.Add("-1505", "Kristal - InkoveId Boş");
                    _locationSmsErrorList.Add("-1506", "Kristal - InkoveId Pozitif Değer Değil");
                    _locationSmsErrorList.Add("-1507", "Kristal - MsisdnList Boş");
                    _locationSmsErrorList.Add("-1508", "Kristal - Aktivasyon Listesi Boş");
                    _locationSmsErrorList.Add("-1509", "Kristal - PoiId Boş");
                    _locationSmsErrorList.Add("-1510", "Kristal - CellId Boş");
                    _locationSmsErrorList.Add("-1511", "Kristal - LacId Boş");
                    _locationSmsErrorList.Add("-1512", "Kristal - IndoorName Boş");
                    _locationSmsErrorList.Add("-1513", "Kristal - SourceType Boş");
                    _locationSmsErrorList.Add("-1514", "Kristal - Aynı Boyutta Liste Yok");
                    _locationSmsErrorList.Add("-1515", "Kristal - InvokeId Bulunamadı");
                    _locationSmsErrorList.Add("-1516", "Kristal - Kampanya Henüz Başlatılmadı");
                    _locationSmsErrorList.Add("-1517", "Kristal - Kampanya Sona Erdi");
                    _locationSmsErrorList.Add("-1518", "Kristal - Numaraya Mesaj Gönderilmedi");
                    _locationSmsErrorList.Add("-1519", "Kristal - SMS Gönderim Hatası");
                }
                // Every later read returns this same instance, so a caller that changes it changes
                // the lookup for all instances.
                return _locationSmsErrorList;
            }
        }

        #region Location User Functions

        /// <summary>
        /// - ALan ile ilgili yeni kampanya açar
        /// </summary>
        /// <param name="dbJob"></param>
        /// <returns></returns>

        public LocationSmsMap CreateLocationSms(DBJob dbJob)
        {
            // The order of steps matters. Message_Read needs the row named by LocationSmsId.
            // getSession must come before any upload. Recipients must be uploaded before
            // countMsisdnByMsisdnId so the count includes them, and the count must come before
            // createLocationSms, which may send it as MAX_MSISDN_COUNT.
            DBJobDetail _dBJobDetails = dbJob.DBJobDetail;

            UserSettingsTcellLocationSms _lbsUser = MainSystem.Context.Users.SettingsProvider.GetUserSettingsTcellLocationSms(dbJob.UserId);

            // These ids name both the local recipient rows and the service-side number list for
            // this job.
            LocationSmsMsisdnList _msisdnList = getNextMsisdn(dbJob.UserId);

            LocationSmsMap _locationSms = Message_Read(_dBJobDetails.LocationSmsId);

            //Session alınır
            _locationSms = getSession(_locationSms, _lbsUser);

            _locationSms.MsisdnListId = _msisdnList.MsisdnListId;
            _locationSms.MsisdnId = _msisdnList.MsisdnId.ToString();
            // The job's text replaces any SmsText the stored message held.
            _locationSms.SmsText = _dBJobDetails.Text;

            // This first save records MsisdnListId and SmsText before any recipients are written,
            // so the message row already refers to the list that the bulk inserts fill.
            Message_Update(_locationSms);

            //Girilen text bilgisini MsisdnList'e atar
            if (!string.IsNullOrEmpty(_dBJobDetails.RecipientFromInput))
            {
                // The sources are processed in turn, and each one uploads its own batches under
                // the same MsisdnId. De-duplication never spans sources, so a number present in
                // two sources is uploaded once for each.
                ProcessLocationSmsInputList(dbJob, _locationSms, _lbsUser);
            }

            //Adres listesindeki numaraları MsisdnList'e atar
            if (_dBJobDetails.RecipientFromList.Count > 0)
            {
                ProcessLocationSmsAddressList(dbJob, _locationSms, _lbsUser);
            }

            //Sorgu ya da dosyadaki numaraları MsisdnList'e atar
            if (!string.IsNullOrEmpty(_dBJobDetails.RecipientFromFilePath))
            {
                ProcessLocationSmsFileList(dbJob, _locationSms, _lbsUser);
            }

            //Msisdn sayısını sorgular
            _locationSms = countMsisdnByMsisdnId(_locationSms, _lbsUser);

            //Kampanya oluşturur
            _locationSms = createLocationSms(_locationSms, _lbsUser);

            //Kampanya bilgilerini kaydeder
            Message_Update(_locationSms);

            // The returned map, like the row just saved, carries the error fields of the last
            // failing step. Steps set those fields only on failure and none of them stops the
            // sequence. With no failures, the fields keep what Message_Read loaded.
            return _locationSms;
        }

        private void ProcessLocationSmsInputList(DBJob dbJob, LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            // Splits the typed input on commas, semicolons, carriage returns and line feeds,
            // dropping empty pieces. Spaces are not removed, so " 5001112233" keeps its leading
            // space, fails every length check in FormatRecipientNumberString and is skipped.
            string[] numbers = dbJob.DBJobDetail.RecipientFromInput.Split(",;\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            List<string> _recipientList = new List<string>();

            foreach (string number in numbers)
            {
                string _formatString = FormatRecipientNumberString(number);

                // Invalid numbers normalise to an empty string and are dropped. Duplicates are
                // checked only against the current batch, so a number that repeats after its batch
                // was sent is sent again.
                if (!string.IsNullOrEmpty(_formatString) && !_recipientList.Contains(_formatString))
                {
                    _recipientList.Add(_formatString);
                }

                // Batches are capped at 300 numbers. A full batch is stored and uploaded, then a
                // fresh list is started rather than clearing the old one, so the map keeps
                // referring to the batch just sent.
                if (_recipientList.Count == 300)
                {
                    SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
                    _recipientList = new List<string>();
                }
            }

            // Sends the final partial batch; if no valid numbers were found, nothing is sent.
            if (_recipientList.Count > 0)
            {
                SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
            }
        }

        /// <summary>
        /// Each entry of RecipientFromList is an address list id, read for the settings' UserId.
        /// Batching and de-duplication restart for every address list, so each list ends with its
        /// own partial batch and a number found in two lists is sent twice.
        /// </summary>
        private void ProcessLocationSmsAddressList(DBJob dbJob, LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            foreach (int number in dbJob.DBJobDetail.RecipientFromList)
            {
                List<AddressListRecipient> addressListRecipients = AddressListRecipient.GetListByListId(number, _lbsUser.UserId);

                List<string> _recipientList = new List<string>();

                foreach (AddressListRecipient recipienct in addressListRecipients)
                {
                    string _formatString = FormatRecipientNumberString(recipienct.MobilePhone);

                    if (!string.IsNullOrEmpty(_formatString) && !_recipientList.Contains(_formatString))
                    {
                        _recipientList.Add(_formatString);
                    }

                    // The same 300-number cap as the typed input, counted within the current
                    // address list only.
                    if (_recipientList.Count == 300)
                    {
                        SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
                        _recipientList = new List<string>();
                    }
                }

                if (_recipientList.Count > 0)
                {
                    SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
                }
            }
        }

        /// <summary>
        /// Loads the imported table described by RecipientFromFileDefiner and takes each number
        /// from the column named by RecipientFromFileMap.MobilePhoneMapValue, batching and
        /// de-duplicating as for typed input.
        /// </summary>
        private void ProcessLocationSmsFileList(DBJob dbJob, LocationSmsMap _locationSmsMap, UserSettingsTcellLocationSms _lbsUser)
        {
            DBJobDetail dBJobDetail = dbJob.DBJobDetail;

            // The whole table is read into memory before the first batch is sent.
            DataTable _recipientListDataTable = OleDbSqlServerProvider.GetAllData(dBJobDetail.RecipientFromFileDefiner, dBJobDetail.RecipientFromFileDefiner.TableName);

            List<string> _recipientList = new List<string>();

            foreach (DataRow row in _recipientListDataTable.Rows)
            {
                // The mapped cell is converted to text; a numeric cell gives its digits and a
                // DBNull cell gives an empty string, which is skipped.
                string number = Convert.ToString(row[dBJobDetail.RecipientFromFileMap.MobilePhoneMapValue]);

                string _formatString = FormatRecipientNumberString(number);

                if (!string.IsNullOrEmpty(_formatString) && !_recipientList.Contains(_formatString))
                {
                    _recipientList.Add(_formatString);
                }

                // Same 300-number cap; the counter resets only when a batch is sent.
                if (_recipientList.Count == 300)
                {
                    SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
                    _recipientList = new List<string>();
                }
            }

            if (_recipientList.Count > 0)
            {
                SendLocationSmsListToTurkcell(dbJob, _locationSmsMap, _recipientList, _lbsUser);
            }
        }

        /// <summary>
        /// Normalises a mobile number to ten digits starting with 5 by stripping a known prefix,
        /// where each prefix is accepted only at its exact total length. Using 5001112233:
        /// "00905001112233" (14), "+905001112233" (13), "905001112233" (12) and "05001112233" (11)
        /// all return "5001112233", as does the bare ten-character form. Anything else, including
        /// spaced or dashed numbers, returns an empty string. Characters after the prefix are not
        /// checked to be digits.
        /// </summary>
        private string FormatRecipientNumberString(string tel)
        {
            if (tel.StartsWith("00905") && tel.Length == 14)
            {
                // Dropping the first four characters of a 14-character value leaves exactly ten,
                // starting with the 5.
                return tel.Substring(4, (tel.Length - 4));
            }
            else if (tel.StartsWith("+905") && tel.Length == 13)
            {
                return tel.Substring(3, (tel.Length - 3));
            }
            else if (tel.StartsWith("905") && tel.Length == 12)
            {
                return tel.Substring(2, (tel.Length - 2));
            }
            else if (tel.StartsWith("05") && tel.Length == 11)
            {
                return tel.Substring(1, (tel.Length - 1));
            }
            else if (tel.StartsWith("5") && tel.Length == 10)
            {
                // Already in normalised form, so it is returned unchanged.
                return tel;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// - Alan işleminden gelen numara listesini MsisdnList'e atar
        /// </summary>
        /// <param name="dbJob"></param>
        /// <param name="_locationSmsMap"></param>
        /// <param name="_msisdnList"></param>
        /// <param name="_lbsUser"></param>

        private void SendLocationSmsListToTurkcell(DBJob dbJob, LocationSmsMap _locationSmsMap, List<string> _msisdnList, UserSettingsTcellLocationSms _lbsUser)
        {
            // Points the map at this batch so that insertRecipientToMsisdnList and
            // loadMsisdnToMsisdnId both read it; the map keeps this list after the method returns.
            _locationSmsMap.MsisdnList = _msisdnList;
            // The batch is written to the local recipients table first, so it stays stored even if
            // the upload that follows reports a failure or throws.
            insertRecipientToMsisdnList(_locationSmsMap);

            //Msisdn listesini yükler         
            loadMsisdnToMsisdnId(_locationSmsMap, _lbsUser);
        }

        #endregion

        #endregion

    }
}
