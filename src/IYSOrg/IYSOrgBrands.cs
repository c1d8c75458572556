using System;

namespace SMSCenter.IYSOrg
{
    /// <summary>
    /// Links a user to a local brand code and its registry brand code.
    /// </summary>
    [Serializable]
    public class IYSOrgBrands
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// UserId
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// True Is Active
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Local BrandCode
        /// </summary>
        public int BrandCode { get; set; }
        /// <summary>
        /// IYS BrandCode
        /// </summary>
        public int IYSCode { get; set; }
        /// <summary>
        /// Company Info User for Register
        /// </summary>
        public string CompanyInfo { get; set; }
        /// <summary>
        /// Not Use Now True Is Active
        /// </summary>
        public bool SmsIsActive { get; set; }
        /// <summary>
        /// Not Use Now Local BrandCode
        /// </summary>
        public int SmsBrandCode { get; set; }
        /// <summary>
        /// Not Use Now IYS BrandCode
        /// </summary>
        public int SmsIYSCode { get; set; }
        /// <summary>
        /// 0 ONAY ALINDI, 1 ONAY ALINMADI, 3 RET, 7 AKTARILMADI, 8 ONAY SÜRECİNDE, 9 İPTAL
        /// </summary>
        public byte SmsPermissionStatus { get; set; }
        /// <summary>
        /// ServerId for check on DB [0,1 Replication]
        /// </summary>
        public byte ServerId { get; set; }
    }
}
