using System;

namespace SMSCenter.Users {


    /// <summary>
    /// Defines the <see cref="SecretQuestion" />
    /// </summary>
    public enum SecretQuestion
    {
        /// <summary>
        /// Defines the None
        /// </summary>
        None = 0,
        /// <summary>
        /// Defines the FavoriteTeacher
        /// </summary>
        FavoriteTeacher = 1,
        /// <summary>
        /// Defines the FavoriteHistoricalPerson
        /// </summary>
        FavoriteHistoricalPerson = 2,
        /// <summary>
        /// Defines the FavoriteMovie
        /// </summary>
        FavoriteMovie = 3,
        /// <summary>
        /// Defines the FavoriteMovieArtist
        /// </summary>
        FavoriteMovieArtist = 4,
        /// <summary>
        /// Defines the FavoriteBook
        /// </summary>
        FavoriteBook = 5,
        /// <summary>
        /// Defines the FavoriteChildhoodFriend
        /// </summary>
        FavoriteChildhoodFriend = 6,
        /// <summary>
        /// Defines the MotherMaidenName
        /// </summary>
        MotherMaidenName = 7,
        /// <summary>
        /// Defines the BirthPlace
        /// </summary>
        BirthPlace = 8,
        /// <summary>
        /// Defines the Other
        /// </summary>
        Other = 9
    }
    public enum Gender { Unknow, Male, Female }

    public enum UserHintType
    {
        Unknown = 0,
        FullUserName = 1,
        CustomerNumber = 2,
        Email = 3,
        Src_Msisdn = 4,
    }

    [Flags()]
    public enum PermissionLimitingDetails : byte
    {
        /// <summary>
        /// CanDisplayListDetails is zero, so it is always "set" under a flag test: (x &amp;
        /// CanDisplayListDetails) == CanDisplayListDetails holds for every value, including none.
        /// </summary>
        CanDisplayListDetails = 0x0,
        CanDisplayMessageReportDetails = 0x1,
        CanUseSearch = 0x2,
        CanUseDownload = 0x4,
    }
}

namespace SMSCenter.Users.Roles
{
    [Flags()]
    public enum Role
    {
        /// <summary>
        /// Flag values are single bits so roles combine, e.g. Users | MainUser = 0x2 | 0x10 = 0x12;
        /// a new role needs the next unused bit, 0x80.
        /// </summary>
        None = 0x0,
        Everyone = 0x1,
        Users = 0x2,
        SubUser = 0x4,
        Resellers = 0x8,
        MainUser = 0x10,
        Admins = 0x20,
        ThinSubUser = 0x40,
    }
}

namespace SMSCenter.Users.Addresses {

    /// <summary>
    /// Defines the <see cref="AddressType" />
    /// </summary>
    public enum AddressType:byte
    {
        ContactAddress = 0x0, BillAddress = 0x1, ShippingAddress = 0x2,
        BillingAddress = BillAddress, Invoice = BillAddress,
    }
}

namespace SMSCenter.Users.Credits
{
    public enum CreditType
    { System = 0, CreditCard = 1, Current = 2, MessageSend = 3, Transfer = 4, Manuel = 5, Payback = 6, }
}

namespace SMSCenter.Users.Configs
{
    /// <summary>
    /// Free is 1, so a default-initialized field (0) matches no named member.
    /// </summary>
    public enum EAllInOneSubscriptionType { Free = 1 }
    /// <summary>
    /// The subscription level a user without a subscription row gets.
    /// </summary>
    public enum EUserSubscriptionType { Bronze = 1 }
    [Serializable]
    public enum EGatewayOperator
    {
        /// <summary>
        /// Numeric values identify the operator wherever the enum is stored or serialized, so
        /// existing numbers must not be reused or reordered.
        /// </summary>
        UNKNOWN = 0, TURKCELL = 1, TURKTELEKOM = 2, VODAFONE = 3, SILVERSTREET = 4, SUPERONLINE = 5, SMSPARK = 6, TTSABIT = 7
    }
}
namespace SMSCenter.Users.PermissionDb
{
    public enum EPermissionDbCodes
    {
        Mini_M = 1,
        Mini_Y = 2,
        Midi_M = 3,
        Midi_Y = 4,
        Maxi_M = 5,
        Maxi_Y = 6,
        Interactive = 7,
        Custom = 8,
        /// <summary>
        /// KVKK takes the next value after Custom, which is 9; inserting a member above it shifts
        /// that number.
        /// </summary>
        KVKK
    }

    public enum EPeriodRenewType
    {
        /// <summary>
        /// Stored values are the character codes 'M' = 77, 'Y' = 89 and 'N' = 78, so a column or
        /// wire field holding one letter maps straight onto these members; changing the letters
        /// changes every persisted value.
        /// </summary>
        Monthly = (int)'M',//77,
        Yearly = (int)'Y',//89,
        None = (int)'N',//78,
    }

}

namespace SMSCenter.Users.CRM {
    /// <summary>
    /// Doküman tipleri
    /// </summary>
    [Serializable()]
    public enum CRMDocumentType : byte {

        /// <summary>
        /// Ekli Mail içeriği.
        /// </summary>
        Mail = 0x1,
        /// <summary>
        /// Görüntü dosyası
        /// </summary>
        Image = 0x2,
        /// <summary>
        /// Dosya
        /// </summary>
        File = 0x3,

        Other = 0x4

    }
    [Serializable()]
    public enum CRMRelationType : byte {
        /// <summary>
        /// CRM P.E. ile mail vasıtasıyla ilişki kuruldu.
        /// </summary>
        Mail = 0x1,

        Phone = 0x2,

        Other = 0x3
    }
}
