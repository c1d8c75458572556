/*
 * Holds one user's permission settings as public fields and moves them to and from the user
 * database. AddParameters builds stored-procedure parameters in three modes: the key only, the
 * values only, or both. Read uses the key mode and Update uses key and values. Read and
 * ReadByShortNumberKeyword fill the object from the first returned row through
 * ReadParametersFromReader. That method turns NULL into 0, false, "" or DateTime.MinValue.
 * AddParameters turns DateTime.MinValue back into NULL, so NULL dates survive a Read followed by
 * Update. The intended order is Read, then change fields, then Update, because Update writes every
 * value column from the current fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMFNET.CommonLibrary.Data;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.Users.PermissionDb
{
    [Serializable]
    public class UserPermissionSettings
    {
        /// <summary>
        /// Raw renew-type text as stored in the database. Update sends this string, not the parsed
        /// enum, so text the enum does not know is written back unchanged.
        /// </summary>
        private string permissionTariffRenewType;
        public int UserId;
        public byte PermissionTariffId;
        /// <summary>
        /// Same parsing as the tariff's RenewType: null, "", or any text that is not a defined enum
        /// name reads as Monthly. Setting it stores the enum name via ToString.
        /// </summary>
        public EPeriodRenewType PermissionTariffRenewType
        {
            get
            {
                if (permissionTariffRenewType != null && Enum.IsDefined(typeof(EPeriodRenewType), permissionTariffRenewType))
                {
                    return (EPeriodRenewType)Enum.Parse(typeof(EPeriodRenewType), permissionTariffRenewType);
                }
                else
                {
                    return EPeriodRenewType.Monthly;
                }
            }
            set
            {
                permissionTariffRenewType = value.ToString();
            }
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
        /// Filled by ReadParametersFromReader but not added by AddParameters. Changing it on the
        /// object is therefore not written by Update.
        /// </summary>
        public string EmergencyKeyword;
        public bool IsMobileAppActive;
       
        public List<SqlParameter> AddParameters(CMFNET.CommonLibrary.Data.DalAddParameters addParam)
        {
            List<SqlParameter> spList = new List<SqlParameter>();
            // The key test lets the Read path send just the user id.
            if (addParam == DalAddParameters.Key || addParam == DalAddParameters.KeyAndValues)
            {
                spList.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
            }
            // The order of these Add calls does not matter to SqlClient for stored procedures,
            // because parameters bind by name.
            if (addParam == DalAddParameters.KeyAndValues || addParam == DalAddParameters.Values)
            {
                spList.Add(new SqlParameter("@PermissionTariffId", PermissionTariffId) { Direction = ParameterDirection.Input });
                // On a fresh, never-read instance this field is null. A SqlParameter whose Value
                // is null counts as not supplied.
                spList.Add(new SqlParameter("@permissionTariffRenewType", permissionTariffRenewType) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsPermissionManagementSystemActive", IsPermissionManagementSystemActive) { Direction = ParameterDirection.Input });
               
                spList.Add(new SqlParameter("@IsTabletAppActive", IsTabletAppActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsFacebookAppActive", IsFacebookAppActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsOptOutShortLinkActive", IsOptOutShortLinkActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsAddressbookWizardActive", IsAddressbookWizardActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsShortNumberServiceActive", IsShortNumberServiceActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsOptInServiceActive", IsOptInServiceActive) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@ShortNumberIncomingLimit", ShortNumberIncomingLimit) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@ShortNumberThisMonthIncomingCount", ShortNumberThisMonthIncomingCount) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@ShortNumberThisYearIncomingCount", ShortNumberThisYearIncomingCount) { Direction = ParameterDirection.Input });
                // DateTime.MinValue marks an unset date. Here it becomes DBNull, mirroring the
                // reader, which turns NULL into MinValue. The two dates further down follow the
                // same rule.
                spList.Add(new SqlParameter("@ShortNumberLastIncomingDate", ShortNumberLastIncomingDate == DateTime.MinValue ? (object)DBNull.Value : ShortNumberLastIncomingDate) { Direction = ParameterDirection.Input });
                // String fields are not null-checked. After a Read they hold "" instead of null,
                // but on a fresh instance they stay null and are treated as not supplied.
                spList.Add(new SqlParameter("@ShortNumberKeyword", ShortNumberKeyword) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OptInKeyword", OptInKeyword) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OverIncoming", OverIncoming) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OverIncomingAllowed", OverIncomingAllowed) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OverIncomingPrice", OverIncomingPrice) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@ShortLinkPrefix", ShortLinkPrefix) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@ShortNumberPrefix", ShortNumberPrefix) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OptInPrefix", OptInPrefix) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OptInAutoReplyText", OptInAutoReplyText) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OptOutAutoReplyText", OptOutAutoReplyText) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@OptInEmailRequired", OptInEmailRequired) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@Orginator", Orginator) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@TariffActivationDate", TariffActivationDate == DateTime.MinValue ? (object)DBNull.Value : TariffActivationDate) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@TariffExpireDate", TariffExpireDate == DateTime.MinValue ? (object)DBNull.Value : TariffExpireDate) { Direction = ParameterDirection.Input });
                spList.Add(new SqlParameter("@IsMobileAppActive", IsMobileAppActive) { Direction = ParameterDirection.Input });
            }
            return spList;
        }

        /// <summary>
        /// Uses direct casts after a DBNull check, so each column's SQL type must match the field
        /// exactly. For example, PermissionTariffId needs a tinyint column to cast to byte, and a
        /// missing column throws.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, UserPermissionSettings instance)
        {
            instance.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
            // The (byte)0 cast makes both branches of the conditional a byte.
            instance.PermissionTariffId = _reader["PermissionTariffId"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionTariffId"];
            // NULL is stored as "" rather than null. The property then reads it as Monthly, and
            // Update sends "" back instead of NULL.
            instance.permissionTariffRenewType = _reader["PermissionTariffRenewType"] == DBNull.Value ? "" : (string)_reader["PermissionTariffRenewType"];
            instance.IsPermissionManagementSystemActive = _reader["IsPermissionManagementSystemActive"] == DBNull.Value ? false : (bool)_reader["IsPermissionManagementSystemActive"];
          
            instance.IsTabletAppActive = _reader["IsTabletAppActive"] == DBNull.Value ? false : (bool)_reader["IsTabletAppActive"];
            instance.IsFacebookAppActive = _reader["IsFacebookAppActive"] == DBNull.Value ? false : (bool)_reader["IsFacebookAppActive"];
            instance.IsOptOutShortLinkActive = _reader["IsOptOutShortLinkActive"] == DBNull.Value ? false : (bool)_reader["IsOptOutShortLinkActive"];
            instance.IsAddressbookWizardActive = _reader["IsAddressbookWizardActive"] == DBNull.Value ? false : (bool)_reader["IsAddressbookWizardActive"];
            instance.IsShortNumberServiceActive = _reader["IsShortNumberServiceActive"] == DBNull.Value ? false : (bool)_reader["IsShortNumberServiceActive"];
            instance.IsOptInServiceActive = _reader["IsOptInServiceActive"] == DBNull.Value ? false : (bool)_reader["IsOptInServiceActive"];
            instance.ShortNumberIncomingLimit = _reader["ShortNumberIncomingLimit"] == DBNull.Value ? 0 : (int)_reader["ShortNumberIncomingLimit"];
            instance.ShortNumberThisMonthIncomingCount = _reader["ShortNumberThisMonthIncomingCount"] == DBNull.Value ? 0 : (int)_reader["ShortNumberThisMonthIncomingCount"];
            instance.ShortNumberThisYearIncomingCount = _reader["ShortNumberThisYearIncomingCount"] == DBNull.Value ? 0 : (int)_reader["ShortNumberThisYearIncomingCount"];
            instance.ShortNumberKeyword = _reader["ShortNumberKeyword"] == DBNull.Value ? "" : (string)_reader["ShortNumberKeyword"];
            instance.OptInKeyword = _reader["OptInKeyword"] == DBNull.Value ? "" : (string)_reader["OptInKeyword"];
            instance.OverIncoming = _reader["OverIncoming"] == DBNull.Value ? 0 : (int)_reader["OverIncoming"];
            instance.OverIncomingAllowed = _reader["OverIncomingAllowed"] == DBNull.Value ? false : (bool)_reader["OverIncomingAllowed"];
            instance.OverIncomingPrice = _reader["OverIncomingPrice"] == DBNull.Value ? 0 : (decimal)_reader["OverIncomingPrice"];
            instance.ShortLinkPrefix = _reader["ShortLinkPrefix"] == DBNull.Value ? "" : (string)_reader["ShortLinkPrefix"];
            instance.ShortNumberPrefix = _reader["ShortNumberPrefix"] == DBNull.Value ? "" : (string)_reader["ShortNumberPrefix"];
            instance.OptInPrefix = _reader["OptInPrefix"] == DBNull.Value ? "" : (string)_reader["OptInPrefix"];
            instance.OptInAutoReplyText = _reader["OptInAutoReplyText"] == DBNull.Value ? "" : (string)_reader["OptInAutoReplyText"];
            instance.OptOutAutoReplyText = _reader["OptOutAutoReplyText"] == DBNull.Value ? "" : (string)_reader["OptOutAutoReplyText"];
            instance.OptInEmailRequired = _reader["OptInEmailRequired"] == DBNull.Value ? false : (bool)_reader["OptInEmailRequired"];
            instance.Orginator = _reader["Orginator"] == DBNull.Value ? "" : (string)_reader["Orginator"];
            // ShortNumberLastIncomingDate is read here, so the next Update after a Read writes back
            // the stored value.
            instance.ShortNumberLastIncomingDate = _reader["ShortNumberLastIncomingDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["ShortNumberLastIncomingDate"];
            instance.TariffActivationDate = _reader["TariffActivationDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["TariffActivationDate"];
            instance.TariffExpireDate = _reader["TariffExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["TariffExpireDate"];
            instance.EmergencyKeyword = _reader["EmergencyKeyword"] == DBNull.Value ? "" : (string)_reader["EmergencyKeyword"];
            instance.IsMobileAppActive = _reader["IsMobileAppActive"] == DBNull.Value ? false : (bool)_reader["IsMobileAppActive"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            UserPermissionSettings.ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// UserId is set first, because Read builds its only parameter from the UserId field.
        /// </summary>
        public void Read(int userId)
        {
            this.UserId = userId;
            this.Read();
        }

        public void Read()
        {
            // Key mode sends only @UserId to UserPermissionSettings_Read.
            List<SqlParameter> spList = AddParameters(DalAddParameters.Key);
            MainSystem.Context.Databases.User.ExecuteReader("UserPermissionSettings_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, spList.ToArray(), delegate(SqlDataReader _reader)
            {
                // Only the first row is used. With no row, the fields keep their previous values
                // and UserId stays as set.
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                }
            });
        }
        /// <summary>
        /// Looks up the settings row by keyword instead of by id. On a match, UserId and every
        /// other field come from the row. With no match the object is unchanged, so a fresh
        /// instance keeps UserId 0.
        /// </summary>
        public void ReadByShortNumberKeyword(string shortNumberKeyword)
        {
            MainSystem.Context.Databases.User.ExecuteReader("UserPermissionSettings_ReadByShortNumberKeyword", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("ShortNumberKeyword", shortNumberKeyword) }, delegate(SqlDataReader _reader)
            {
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                }
            });
        }
        /// <summary>
        /// Returns the ExecuteNonQuery result from the database helper for
        /// UserPermissionSettings_Update.
        /// </summary>
        public int Update()
        {
            // KeyAndValues sends @UserId together with every value field. This overwrites the
            // stored columns with whatever the object holds, including defaults on an instance
            // that was never read.
            List<SqlParameter> spList = AddParameters(DalAddParameters.KeyAndValues);
            return MainSystem.Context.Databases.User.ExecuteNonQuery("UserPermissionSettings_Update", CommandType.StoredProcedure, spList.ToArray());
        }
       
    }
}
