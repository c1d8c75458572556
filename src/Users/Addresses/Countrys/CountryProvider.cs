namespace SMSCenter.Users.Addresses.Countrys
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SMSCenter.SystemClasses;
    using SMSCenter.SystemClasses.Services;
	using SMSCenter.Utils;

    /// <summary>
    /// Looks up countries in the system database and keeps every country it has read in a
    /// per-instance cache keyed by country code, so each code hits the database at most once per
    /// provider instance.
    /// </summary>
    public class CountryProvider : ServiceBase
    {

		private Dictionary<string, Country> loadedCountries;

        public CountryProvider()
        {
			loadedCountries = new Dictionary<string,Country>();
        }




		/// <summary>
		/// Gets a Country from the system database by its code. Loaded countries are cached.
		/// </summary>
		public Country GetCountry(string countryCode)
		{
			// The lookup key is the code as passed; entries are stored under both the passed code
			// and the code read back from the row, so a repeated lookup hits the cache.
			if (loadedCountries.ContainsKey(countryCode))
				return loadedCountries[countryCode];
				
			Country _country = null;
			MainSystem.Context.Databases.System.ExecuteReader("SELECT * FROM Countrys WHERE countryCode=@countryCode", CommandType.Text, CommandBehavior.Default, new SqlParameter[] { new SqlParameter("@countryCode",countryCode) }, delegate(SqlDataReader reader)
						{

                            // Only the first matching row is used; no row throws
                            // ItemNotFoundException, so nothing is cached for an unknown code.
                            if(!reader.Read())
                                throw new ItemNotFoundException(String.Format("Country {0} can't found!", countryCode), typeof(Country));

							_country = getCountryFromReader(reader);
						});

			// The stored code may already be cached when the passed code differed from it, so
			// existing entries are overwritten rather than added.
			this.loadedCountries[_country.CountryCode] = _country;
			this.loadedCountries[countryCode] = _country;
			return _country;
		}



		/// <summary>
		/// Gets all the countries..
		/// </summary>
		public Country[] GetAllCountrys()
		{
			SerializableList<Country> result = new SerializableList<Country>();
			// Only countries with a time zone are returned, but every returned country is also
			// added to the cache.
			MainSystem.Context.Databases.System.ExecuteReader("SELECT * FROM Countrys WHERE TimeZoneId IS NOT NULL ORDER BY CountryName", CommandType.Text, CommandBehavior.Default,null, delegate(SqlDataReader reader)
						{
							while (reader.Read())
							{
								Country _country = getCountryFromReader(reader);

								// Countries already cached keep their earlier object, while the
								// array gets the newly read one.
								if (!this.loadedCountries.ContainsKey(_country.CountryCode))
									this.loadedCountries.Add(_country.CountryCode, _country);

								result.Add(_country);
							}


						});
			return result.ToArray();

		}


		public bool IsExist(int countryId)
		{
			string sql = "SELECT CountryCode FROM Countrys WHERE countryId=@countryId";
			return MainSystem.Context.Databases.System.ExecuteScalar(sql, CommandType.Text,new SqlParameter("@countryId", countryId)) != null;
		}


		public bool IsExist(string countryCode)
		{
			string sql = "SELECT CountryCode FROM Countrys WHERE countryCode=@countryCode";
			return MainSystem.Context.Databases.System.ExecuteScalar(sql, CommandType.Text,new SqlParameter("@countryCode", countryCode)) != null;
		}








		/// <summary>
		/// countryCode, countryName, telephoneCode and cultureCode are cast directly, so a NULL in
		/// any of them throws InvalidCastException; only timeZoneId may be NULL.
		/// </summary>
		private Country getCountryFromReader(SqlDataReader reader)
		{
			string _countryCode = (string)reader["countryCode"];
			string _CountryName = (string)reader["countryName"];
			string _telephoneCode = (string)reader["telephoneCode"];

			string _cultureCode = (string)reader["cultureCode"];
			string _timeZoneId =  reader["timeZoneId"] is DBNull ? null : (string)reader["timeZoneId"];
			
			return new Country(_countryCode, _CountryName, _telephoneCode, _cultureCode, _timeZoneId);
		}
    }
}
