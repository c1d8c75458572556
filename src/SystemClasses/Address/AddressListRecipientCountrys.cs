/*
 * Holds one country's name, telephone, money, culture and time-zone codes as a serializable
 * record, filled from the current row of a SQL data reader.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class AddressListRecipientCountrys
    {
        // Public variables
        public string CountryCode, CountryName, TelephoneCode, MoneyCode, CultureCode, TimeZoneId;

        /// <summary>
        /// The reader must already be positioned on a row that has all six columns; a missing
        /// column or a non-string value throws.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientCountrys instance)
        {
            // A database NULL becomes an empty string, so every field filled here is non-null.
            instance.CountryCode = _reader["CountryCode"] == DBNull.Value ? "" : (string)_reader["CountryCode"];
            instance.CountryName = _reader["CountryName"] == DBNull.Value ? "" : (string)_reader["CountryName"];
            instance.TelephoneCode = _reader["TelephoneCode"] == DBNull.Value ? "" : (string)_reader["TelephoneCode"];
            instance.MoneyCode = _reader["MoneyCode"] == DBNull.Value ? "" : (string)_reader["MoneyCode"];
            instance.CultureCode = _reader["CultureCode"] == DBNull.Value ? "" : (string)_reader["CultureCode"];
            instance.TimeZoneId = _reader["TimeZoneId"] == DBNull.Value ? "" : (string)_reader["TimeZoneId"];
        }



    }
}
