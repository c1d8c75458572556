/*
 * Describes a country by its code, name, telephone code, culture code and time zone id. All values
 * are set once in the constructor and read through get-only properties, so an instance does not
 * change after it is built.
 */
using System;

namespace SMSCenter.Users.Addresses.Countrys
{
	[Serializable]
	public class Country
	{
		private string countryCode;
		private string countryName;
		private string telephoneCode;
		private string cultureCode;
		private string timeZoneId;

		/// <summary>
		/// The arguments are stored as given, with no checks for null or format.
		/// </summary>
		public Country(string countryCode, string countryName, string telephoneCode, string cultureCode, string timeZoneId)
		{
			this.countryCode = countryCode;
			this.countryName = countryName;
			this.telephoneCode = telephoneCode;
			this.cultureCode = cultureCode;
			this.timeZoneId = timeZoneId;
		}

		public string CountryCode
		{
			get { return countryCode; }
		}
		
		public string CountryName
		{
			get { return countryName; }
		}
		
		public string TelephoneCode
		{
			get { return telephoneCode; }
		}
		
		public string CultureCode
		{
			get { return cultureCode; }
		}
		
		public string TimeZoneId
		{
			get { return timeZoneId; }
		}
	}
}
