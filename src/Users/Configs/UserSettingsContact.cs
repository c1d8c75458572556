/*
 * Serializable per-user contact record with company address and tax fields plus two sets of person
 * details, keyed by UserId and stamped with UpdateDate. AdminApproveEmails stores several
 * addresses as one semicolon-separated string, and AdminApproveEmailsList converts between that
 * string and a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsContact
    {
        public int UserId;

        public string Company;
        public string Street;
        public string Area;
        public string City;
        public string CountryCode;
        public string TaxNo;
        public string TaxOffice;
        public string TurkcellCoverNo;

        public string AdminName;
        public string AdminSurname;
        public string AdminTitle;
        public string AdminEmail;
        public string AdminPhone;
        public string AdminMobileNo;

        public string AdminApproveEmails;
        public List<string> AdminApproveEmailsList
        {
            get
            {
                // Example: "a;b" splits to ["a","b"]. An empty string splits to one empty entry,
                // which the check below removes, so the result is an empty list.
                List<string> result = AdminApproveEmails.Split(';').ToList<string>();
                if (string.IsNullOrWhiteSpace(result.First()))
                    result.Clear();
                return result;
            }
            set
            {
                // The list is written straight back to the stored string, so ["a","b"] becomes
                // "a;b". An empty list becomes an empty string, which the getter reads back as an
                // empty list.
                AdminApproveEmails = string.Join(";", value);
            }
        }

        public string StuffName;
        public string StuffSurname;
        public string StuffTitle;
        public string StuffEmail;
        public string StuffPhone;
        public string StuffMobileNo;

        public DateTime UpdateDate;
    }
}
