/*
 * Holds one tariff row as public fields and loads it from the user database by id, by tariff code,
 * or as a list of every row. All three load paths share ReadParametersFromReader, which maps NULL
 * columns to 0, false or "". The renew type is kept as raw text and turned into an
 * EPeriodRenewType only when RenewType is read. Any text that is not a defined name comes back as
 * Monthly.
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
    public class PermissionDbTariff
    {
        
        public int Id;
        public string TariffCode;
        public string TariffName;
        public bool IsPermissionManagementSystemActive;
        public bool IsTabletAppActive;
        public bool IsFacebookAppActive;
        public bool IsOptOutShortLinkActive;
        public bool IsAddressbookWizardActive;
        public bool IsShortNumberServiceActive;
        public bool IsOptInServiceActive;
        public int OptOutSmsLimit;
        public decimal OverIncomingPrice;
        public decimal PackagePrice;
        /// <summary>
        /// Holds the stored text as is. A NULL column is stored as "", and the getter maps "" to
        /// Monthly.
        /// </summary>
        private String renewType;
        /// <summary>
        /// The getter parses by enum name only, with Enum.IsDefined and Enum.Parse on the string,
        /// and the match is case-sensitive. For example, "" gives Monthly. The setter stores
        /// value.ToString(), so a value with no defined name is stored as a number string, which
        /// the getter reports as Monthly.
        /// </summary>
        public EPeriodRenewType RenewType
        {
            get
            {
                if (renewType != null && Enum.IsDefined(typeof(EPeriodRenewType), renewType))
                {
                    return (EPeriodRenewType)Enum.Parse(typeof(EPeriodRenewType), renewType);
                }
                else
                {
                    return EPeriodRenewType.Monthly;
                }
            }
            set
            {
                renewType = value.ToString();
            }
        }

        /// <summary>
        /// Each column is checked for DBNull and otherwise cast directly. The SQL types must match
        /// exactly (int, string, bool, decimal), or the cast throws InvalidCastException. A missing
        /// column throws from the reader's indexer.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, PermissionDbTariff instance)
        {
            instance.Id = _reader["Id"] == DBNull.Value ? 0 : (int)_reader["Id"];
            instance.TariffCode = _reader["TariffCode"] == DBNull.Value ? "" : (string)_reader["TariffCode"];
            instance.TariffName = _reader["TariffName"] == DBNull.Value ? "" : (string)_reader["TariffName"];
            instance.IsPermissionManagementSystemActive = _reader["IsPermissionManagementSystemActive"] == DBNull.Value ? false : (bool)_reader["IsPermissionManagementSystemActive"];
            instance.IsTabletAppActive = _reader["IsTabletAppActive"] == DBNull.Value ? false : (bool)_reader["IsTabletAppActive"];
            instance.IsFacebookAppActive = _reader["IsFacebookAppActive"] == DBNull.Value ? false : (bool)_reader["IsFacebookAppActive"];
            instance.IsOptOutShortLinkActive = _reader["IsOptOutShortLinkActive"] == DBNull.Value ? false : (bool)_reader["IsOptOutShortLinkActive"];
            instance.IsAddressbookWizardActive = _reader["IsAddressbookWizardActive"] == DBNull.Value ? false : (bool)_reader["IsAddressbookWizardActive"];
            instance.IsShortNumberServiceActive = _reader["IsShortNumberServiceActive"] == DBNull.Value ? false : (bool)_reader["IsShortNumberServiceActive"];
            instance.IsOptInServiceActive = _reader["IsOptInServiceActive"] == DBNull.Value ? false : (bool)_reader["IsOptInServiceActive"];
            instance.OptOutSmsLimit = _reader["OptOutSmsLimit"] == DBNull.Value ? 0 : (int)_reader["OptOutSmsLimit"];
            instance.OverIncomingPrice = _reader["OverIncomingPrice"] == DBNull.Value ? 0 : (decimal)_reader["OverIncomingPrice"];
            instance.PackagePrice = _reader["PackagePrice"] == DBNull.Value ? 0 : (decimal)_reader["PackagePrice"];
            instance.renewType = _reader["RenewType"] == DBNull.Value ? "" : (string)_reader["RenewType"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            PermissionDbTariff.ReadParametersFromReader(_reader, this);
        }

        public void Read(Int32 id)
        {
            this.Id = id;
            this.Read();
        }

        public void Read()
        {
            List<SqlParameter> spList = new List<SqlParameter>();
            spList.Add(new SqlParameter("@Id", Id) { Direction = ParameterDirection.Input });

            MainSystem.Context.Databases.User.ExecuteReader("PermissionDbTariff_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, spList.ToArray(), delegate (SqlDataReader _reader)
            {
                // Only the first row is used. With no row, every field keeps its previous value,
                // and Id keeps the one just set.
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                }
            });
        }

        /// <summary>
        /// TariffCode is not assigned up front. When no row matches, the object is left exactly as
        /// it was, so a fresh instance keeps Id 0.
        /// </summary>
        public void ReadByCode(string tariffCode)
        {
            MainSystem.Context.Databases.User.ExecuteReader("PermissionDbTariff_ReadByCode", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[] { new SqlParameter("@TariffCode", tariffCode) }, delegate (SqlDataReader _reader)
            {
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                }
            });
        }

        /// <summary>
        /// Builds a new instance for each row. An empty result gives an empty list, not null.
        /// </summary>
        public static List<PermissionDbTariff> GetList()
        {
            List<PermissionDbTariff> _lst = new List<PermissionDbTariff>();
            MainSystem.Context.Databases.User.ExecuteReader("PermissionDbTariff_GetList", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new SqlParameter[0], delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    PermissionDbTariff _sett = new PermissionDbTariff();
                    ReadParametersFromReader(_reader, _sett);
                    _lst.Add(_sett);
                }
            });
            return _lst;
        }
    }
}
