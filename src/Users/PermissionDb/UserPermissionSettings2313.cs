/*
 * Holds one user's permission and short-number settings and moves them to and from the User
 * database through stored procedures. AddParameters builds the SqlParameter list for a
 * DalAddParameters mode: Read passes PK and gets only @UserId, while Update passes NoPK and gets
 * @UserId plus every data column. ReadParametersFromReader maps a result row back into the fields,
 * turning DBNull into 0, false, an empty string or DateTime.MinValue. AddParameters turns
 * DateTime.MinValue back into DBNull for the three date columns, so null dates round-trip. The
 * renew type is stored as a raw string and exposed as an enum that falls back to Monthly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using System.Data;
using CMFNET.CommonLibrary;

namespace SMSCenter.Users.PermissionDb
{
    /// <summary>
    /// Bu yeni özellikleri içerir
    /// ShortLinkPrefix
    /// ShortNumberPrefix
    /// OptInPrefix
    /// OptInAutoReplyText
    /// OptOutAutoReplyText
    /// </summary>
    [Serializable]
    public class UserPermissionSettings2313
    {
        public int UserId;
        public byte PermissionTariffId;
        string permissionTariffRenewType;
        /// <summary>
        /// The getter returns Monthly when the text is null, empty, or not a defined name.
        /// Enum.IsDefined matches names case-sensitively, so "monthly" in lower case also falls
        /// back to Monthly. The setter stores value.ToString(), which the getter parses back.
        /// </summary>
        public EPeriodRenewType PermissionTariffRenewType 
        { 
            get 
            {
                if (!string.IsNullOrEmpty(permissionTariffRenewType) && Enum.IsDefined(typeof(EPeriodRenewType), permissionTariffRenewType))
                    return (EPeriodRenewType)Enum.Parse(typeof(EPeriodRenewType), permissionTariffRenewType);
                else return EPeriodRenewType.Monthly;
            } 
            set { permissionTariffRenewType = value.ToString(); }
        }
        public bool IsPermissionManagementSystemActive;
        public bool IsTabletAppActive;
        public bool IsFacebookAppActive;
        public bool IsOptOutShortLinkActive;
        public bool IsAddressbookWizardActive;
        public bool IsShortNumberServiceActive;
        public bool IsOptInServiceActive;
        public int ShortNumberIncomingLimit;
        public int ShortNumberThisMonthIncomingCount;
        public int ShortNumberThisYearIncomingCount;
        /// <summary>
        /// DateTime.MinValue stands for "no date". AddParameters sends it as DBNull, and the reader
        /// maps NULL back to MinValue.
        /// </summary>
        public DateTime ShortNumberLastIncomingDate;
        public string ShortNumberKeyword;
        public string OptInKeyword;
        public int OverIncoming;
        public bool OverIncomingAllowed;
        public decimal OverIncomingPrice;
        public string ShortLinkPrefix;
        public string ShortNumberPrefix;
        public string OptInPrefix;
        public string OptInAutoReplyText;
        public string OptOutAutoReplyText;
        public bool OptInEmailRequired;
        public string Orginator;
        public DateTime TariffActivationDate;
        public DateTime TariffExpireDate;
        /// <summary>
        /// Filled only by ReadParametersFromReader. AddParameters has no entry for it, so Update
        /// never sends it.
        /// </summary>
        public string EmergencyKeyword;
        public bool IsMobileAppActive;

       
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> sqlPrms = new List<SqlParameter>();

            // @UserId is the key, so it is included for PK and NoPK but left out for Data.
            if (addParam == DalAddParameters.PK || addParam == DalAddParameters.NoPK)
                sqlPrms.Add((new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input }));
            
            if (addParam == DalAddParameters.Data || addParam == DalAddParameters.NoPK)
            {
                sqlPrms.Add((new SqlParameter("@PermissionTariffId", PermissionTariffId) { Direction = ParameterDirection.Input }));
                // Sends the private string, not the enum property. After reading a NULL column
                // this is an empty string, which is sent as an empty string rather than as DBNull.
                sqlPrms.Add((new SqlParameter("@permissionTariffRenewType", permissionTariffRenewType) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsPermissionManagementSystemActive", IsPermissionManagementSystemActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsTabletAppActive", IsTabletAppActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsFacebookAppActive", IsFacebookAppActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsOptOutShortLinkActive", IsOptOutShortLinkActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsAddressbookWizardActive", IsAddressbookWizardActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsShortNumberServiceActive", IsShortNumberServiceActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsOptInServiceActive", IsOptInServiceActive) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortNumberIncomingLimit", ShortNumberIncomingLimit) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortNumberThisMonthIncomingCount", ShortNumberThisMonthIncomingCount) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortNumberThisYearIncomingCount", ShortNumberThisYearIncomingCount) { Direction = ParameterDirection.Input }));
                // Only this date and the two tariff dates get the MinValue to DBNull translation.
                // Other value fields are sent as they are, so an unread int goes out as 0, not
                // NULL.
                sqlPrms.Add((new SqlParameter("@ShortNumberLastIncomingDate", (ShortNumberLastIncomingDate == DateTime.MinValue ? DBNull.Value : (object)ShortNumberLastIncomingDate)) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortNumberKeyword", ShortNumberKeyword) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OptInKeyword", OptInKeyword) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OverIncoming", OverIncoming) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OverIncomingAllowed", OverIncomingAllowed) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OverIncomingPrice", OverIncomingPrice) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortLinkPrefix", ShortLinkPrefix) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@ShortNumberPrefix", ShortNumberPrefix) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OptInPrefix", OptInPrefix) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OptInAutoReplyText", OptInAutoReplyText) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OptOutAutoReplyText", OptOutAutoReplyText) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@OptInEmailRequired", OptInEmailRequired) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@Orginator", Orginator) { Direction = ParameterDirection.Input }));                
                // Same translation as above. A tariff with an unset activation or expiry date is
                // stored as NULL, not as year 1.
                sqlPrms.Add((new SqlParameter("@TariffActivationDate", TariffActivationDate == DateTime.MinValue ? DBNull.Value : (object)TariffActivationDate) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@TariffExpireDate", TariffExpireDate == DateTime.MinValue ? DBNull.Value : (object)TariffExpireDate) { Direction = ParameterDirection.Input }));
                sqlPrms.Add((new SqlParameter("@IsMobileAppActive", IsMobileAppActive) { Direction = ParameterDirection.Input }));
            }

            return sqlPrms;
        }
        /// <summary>
        /// Static row mapper used by Read and ReadByShortNumberKeyword. The casts unbox exactly:
        /// PermissionTariffId must come back as tinyint, and the bit columns as bool. Any other SQL
        /// type throws InvalidCastException. A NULL bit column maps to false.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, UserPermissionSettings2313 instance )
        {
            instance.UserId = (_reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]);
            instance.PermissionTariffId = (_reader["PermissionTariffId"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionTariffId"]);
            // Writes the private field directly, bypassing the property. The original text is kept
            // even when it is not a valid enum name.
            instance.permissionTariffRenewType = (_reader["PermissionTariffRenewType"] == DBNull.Value ? "" : (string)_reader["PermissionTariffRenewType"]);
            instance.IsPermissionManagementSystemActive = (_reader["IsPermissionManagementSystemActive"] != DBNull.Value && (bool)_reader["IsPermissionManagementSystemActive"]);
            instance.IsTabletAppActive = (_reader["IsTabletAppActive"] != DBNull.Value && (bool)_reader["IsTabletAppActive"]);
            instance.IsFacebookAppActive = (_reader["IsFacebookAppActive"] != DBNull.Value && (bool)_reader["IsFacebookAppActive"]);
            instance.IsOptOutShortLinkActive = (_reader["IsOptOutShortLinkActive"] != DBNull.Value && (bool)_reader["IsOptOutShortLinkActive"]);
            instance.IsAddressbookWizardActive = (_reader["IsAddressbookWizardActive"] != DBNull.Value && (bool)_reader["IsAddressbookWizardActive"]);
            instance.IsShortNumberServiceActive = (_reader["IsShortNumberServiceActive"] != DBNull.Value && (bool)_reader["IsShortNumberServiceActive"]);
            instance.IsOptInServiceActive = (_reader["IsOptInServiceActive"] != DBNull.Value && (bool)_reader["IsOptInServiceActive"]);
            instance.ShortNumberIncomingLimit = (_reader["ShortNumberIncomingLimit"] == DBNull.Value ? 0 : (int)_reader["ShortNumberIncomingLimit"]);
            instance.ShortNumberThisMonthIncomingCount = (_reader["ShortNumberThisMonthIncomingCount"] == DBNull.Value ? 0 : (int)_reader["ShortNumberThisMonthIncomingCount"]);
            instance.ShortNumberThisYearIncomingCount = (_reader["ShortNumberThisYearIncomingCount"] == DBNull.Value ? 0 : (int)_reader["ShortNumberThisYearIncomingCount"]);
            instance.ShortNumberLastIncomingDate = (_reader["ShortNumberLastIncomingDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ShortNumberLastIncomingDate"]);
            instance.ShortNumberKeyword = (_reader["ShortNumberKeyword"] == DBNull.Value ? "" : (string)_reader["ShortNumberKeyword"]);
            instance.OptInKeyword = (_reader["OptInKeyword"] == DBNull.Value ? "" : (string)_reader["OptInKeyword"]);
            instance.OverIncoming = (_reader["OverIncoming"] == DBNull.Value ? 0 : (int)_reader["OverIncoming"]);
            instance.OverIncomingAllowed = (_reader["OverIncomingAllowed"] != DBNull.Value && (bool)_reader["OverIncomingAllowed"]);
            instance.OverIncomingPrice = (_reader["OverIncomingPrice"] == DBNull.Value ? 0 : (decimal)_reader["OverIncomingPrice"]);
            instance.ShortLinkPrefix = (_reader["ShortLinkPrefix"] == DBNull.Value ? "" : (string)_reader["ShortLinkPrefix"]);
            instance.ShortNumberPrefix = (_reader["ShortNumberPrefix"] == DBNull.Value ? "" : (string)_reader["ShortNumberPrefix"]);
            instance.OptInPrefix = (_reader["OptInPrefix"] == DBNull.Value ? "" : (string)_reader["OptInPrefix"]);
            instance.OptInAutoReplyText = (_reader["OptInAutoReplyText"] == DBNull.Value ? "" : (string)_reader["OptInAutoReplyText"]);
            instance.OptOutAutoReplyText = (_reader["OptOutAutoReplyText"] == DBNull.Value ? "" : (string)_reader["OptOutAutoReplyText"]);
            instance.OptInEmailRequired = (_reader["OptInEmailRequired"] != DBNull.Value && (bool)_reader["OptInEmailRequired"]);
            instance.Orginator = (_reader["Orginator"] == DBNull.Value ? "" : (string)_reader["Orginator"]);
            // The conditional yields object here (boxed MinValue or the column value) and the cast
            // is applied afterwards. The result matches the other date lines: NULL becomes
            // DateTime.MinValue.
            instance.TariffActivationDate = (DateTime)(_reader["TariffActivationDate"] == DBNull.Value ? DateTime.MinValue : _reader["TariffActivationDate"]);
            instance.TariffExpireDate = (DateTime)(_reader["TariffExpireDate"] == DBNull.Value ? DateTime.MinValue : _reader["TariffExpireDate"]);
            instance.EmergencyKeyword = (_reader["EmergencyKeyword"] == DBNull.Value ? "" : (string)_reader["EmergencyKeyword"]);
            instance.IsMobileAppActive = (_reader["IsMobileAppActive"] != DBNull.Value && (bool)_reader["IsMobileAppActive"]);
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
        public void Read(int userId)
        {
            this.UserId = userId;
            Read();
        }
        public void Read()
        {
            // PK mode, so the read procedure receives only @UserId.
            List<SqlParameter> _prms = AddParameters(DalAddParameters.PK);
            MainSystem.Context.Databases.User.ExecuteReader("UserPermissionSettings_Read_2313", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                _prms.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    // Only the first row is mapped. With no row, UserId stays as requested and
                    // every other field keeps its previous value, defaults on a fresh instance.
                    if (_reader.Read())
                    {
                        ReadParametersFromReader(_reader);
                    }
                }); 
        }
        /// <summary>
        /// Looks the settings up by keyword instead of by UserId. UserId is not set beforehand and
        /// comes from the returned row. If no row matches, the instance is left unchanged.
        /// </summary>
        public void ReadByShortNumberKeyword(string shortNumberKeyword)
        {
            MainSystem.Context.Databases.User.ExecuteReader("UserPermissionSettings_ReadByShortNumberKeyword_2313_shell", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new SqlParameter[] { new SqlParameter("ShortNumberKeyword", shortNumberKeyword) },
                delegate(SqlDataReader _reader)
                {
                    if (_reader.Read())
                    {
                        ReadParametersFromReader(_reader);
                    }
                }); 
        }
     
        public int Update()
        {
            List<SqlParameter> _prms = AddParameters(DalAddParameters.NoPK);

            return MainSystem.Context.Databases.User.ExecuteNonQuery("UserPermissionSettings_Update_2313_shell", CommandType.StoredProcedure, _prms.ToArray()); 
        }

        public UserPermissionSettings2313()
        {
        }
    }
}
