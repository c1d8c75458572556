/*
 * Holds one postal and tax address of a user, identified by the pair of user id and address type,
 * and marked Serializable so it can be serialized by the runtime. The values are set through plain
 * properties, and CheckIsValid decides whether the address is complete enough.
 */
using System;

namespace SMSCenter.Users.Addresses
{
	[Serializable]
	public class Address
	{
		int userId;
		AddressType addressType;
		/// <summary>
		/// Every text field starts as string.Empty rather than null, so a new Address fails
		/// CheckIsValid until Street, Area, City and CountryCode are filled.
		/// </summary>
		string telephone = string.Empty;
		string fax = string.Empty;
		string street = string.Empty;
		string area = string.Empty;
		string city = string.Empty;
		string postCode = string.Empty;
		string countryCode = string.Empty;
		string taxOffice = string.Empty;
		string taxNo = string.Empty;

		public Address()
		{
		}

		public int UserId
		{
			get { return userId; }
			set { userId = value; }
		}

		public AddressType AddressType
		{
			get { return addressType; }
			set { addressType = value; }
		}

		public string Telephone
		{
			get { return telephone; }
			set { telephone = value; }
		}
		
		public string Fax
		{
			get { return fax; }
			set { fax = value; }
		}
		
		public string Street
		{
			get { return street; }
			set { street = value; }
		}
		
		public string Area
		{
			get { return area; }
			set { area = value; }
		}
		
		public string City
		{
			get { return city; }
			set { city = value; }
		}
		
		public string PostCode
		{
			get { return postCode; }
			set { postCode = value; }
		}		
		
		public string CountryCode
		{
			get { return countryCode; }
			set { countryCode = value; }
		}
		
		public string TaxOffice
		{
			get { return taxOffice; }
			set { taxOffice = value; }
		}
		
		public string TaxNo
		{
			get { return taxNo; }
			set { taxNo = value; }
		}

		/// <summary>
		/// Street, Area, City and CountryCode are required; Telephone, Fax, PostCode, TaxOffice and
		/// TaxNo may stay empty without failing the check.
		/// </summary>
		public bool CheckIsValid()
		{
			if (this.Street == string.Empty ||
				this.Area == string.Empty ||
				this.City == string.Empty ||
				this.CountryCode == string.Empty)
			{
				return false;
			}

			return true;
		}
	}
}
