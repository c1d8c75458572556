/*
 * Represents one account: plain profile fields with getters and setters, plus properties that
 * reach the shared user services in MainSystem.Context.Users for related data. Some of that data
 * is loaded on first access and kept on the instance (draft messages, roles, originators,
 * blacklist, address, bulk mail id). Other properties, such as Settings, the other settings kinds
 * and the group lookups, query the services again on every read. Credit mixes both approaches
 * depending on the operator in the settings and the user group. The Address getter is the only
 * member that uses syncLock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SMSCenter.Users.Addresses;
using SMSCenter.Users.Blacklist;
using SMSCenter.Users.Credits;
using SMSCenter.Users.DraftMessages;
using SMSCenter.Users.Originator;
using SMSCenter.Users.Roles;
using SMSCenter.Users.Configs;

namespace SMSCenter.Users
{
    /// <summary>
    /// Defines user with all capabilities
    /// </summary>
    public class User: MarshalByRefObject
    {
        #region Fields

        /// <summary>
        /// Used only by the Address getter, so that two threads do not load the address at the same
        /// time.
        /// </summary>
        private readonly object syncLock;
        private int userId;
        private string userName = "";  // MSISDN;
        private string password = "";
        private bool isClearPassWord;
        private string userGroup=string.Empty;
        private string name=string.Empty;
        private string surname=string.Empty;
        private string company=string.Empty;
        private int resellerId;
        /// <summary>
        /// Set from the system default when the object is created, so a user whose time zone is
        /// never assigned keeps that default.
        /// </summary>
        private string timeZoneId = MainSystem.Context.Variables.DefaultTimeZoneId;
        private string culture=string.Empty;
        private string countryCode=string.Empty;
        private Gender gender;
        private string email = "";
        private string telephone = "";
        private SecretQuestion secretQuestion;
        private string secretAnswer = "";
        private DateTime birthDate;
        private DateTime createDate;
        private DateTime expireDate;
        private DateTime suspendDate;
        private DateTime lastLoginDate;
        private bool isActive;
        private bool isPendingUser;
        private string mailToSmsMailAddress = "";
        /// <summary>
        /// Nullable, but it starts as false, so it is null only when explicitly set that way.
        /// </summary>
        private Nullable<bool> isAgent = false;
        private int _bulkMailUserId;

        #endregion
        public string RecipientCountryCode { get; set; }

        public string SecretQuestionText { get; set; }

        public int MainUserId { get; set; }

         /// <summary>
         /// Cached credit. The Credit getter fills or refreshes it according to operator and group,
         /// and the setter can replace it.
         /// </summary>
         private SMSCenter.Users.Credits.CreditResult creditResult;
         public DateTime CreditResultLastQueryDate;
        public User()
        {
            syncLock = new object();
            
                // Starts empty rather than null.
                RecipientCountryCode = string.Empty;
           
        } // Constructor Sonu

      
        #region |  Public Properties  |

        /// <summary>
        /// Each of these looks up a user by this user's id and a group code on every read; nothing
        /// is cached.
        /// </summary>
        public User UserPostPaid { get { return MainSystem.Context.Users.loadUserByGroup(userId, "F"); } }
        public User UserPrePaid { get { return MainSystem.Context.Users.loadUserByGroup(userId, "K"); } }

        
       public User UserPostPaidWithCommitment { get { return MainSystem.Context.Users.loadUserByGroup(userId, "FT"); } }
        public User UserSuiteBasic { get { return MainSystem.Context.Users.loadUserByGroup(userId, "SS"); } }
        

        private SMSCenter.Users.Roles.UserRoles role;

    

        /// <summary>
        /// Loaded on first read and kept. A null result from the service leaves the field null, so
        /// the next read queries again.
        /// </summary>
        public List<DraftMessage> DraftMessage
        {
            get
            {
                if (draftMessages != null)
                {
                    return draftMessages;
                }

                return draftMessages = MainSystem.Context.Users.DraftMessages.GetUserDraftMessages(userId);
            }
        }

        /// <summary>
        /// User's Credit
        /// </summary>
        public CreditResult Credit
        {
            get
            {
                // For SILVERSTREET and SMSPARK users, only group K loads the credit, once, from
                // the credit service and keeps it; other groups get whatever creditResult already
                // holds, which is null unless it has been set. For every other operator the credit
                // is recomputed on each read: group K asks for it with the whole user, and any
                // other group gets a zero credit stamped with the current UTC time. Each read also
                // goes through Settings, which queries the provider again.
                if (this.Settings.Operator == Configs.EGatewayOperator.SILVERSTREET || this.Settings.Operator == Configs.EGatewayOperator.SMSPARK)
                {
                    if (this.UserGroup == "K")
                    {
                        if (this.creditResult == null)
                        {
                            this.creditResult = MainSystem.Context.Users.Credits.GetUserCreditResult(this.UserId);
                        }
                    }
                }
                else
                {
                    if (UserGroup == "K")
                        creditResult = MainSystem.Context.Users.Credits.GetTurkcellCredit(this);
                    else
                        creditResult = new CreditResult(Decimal.Zero, Decimal.Zero, DateTime.UtcNow);
                }

                return creditResult;
            }

            set { creditResult = value; }
        } // Credit Sonu

        

        /// <summary>
        /// User's roles
        /// </summary>
        public UserRoles Role
        {
            get
            {
                // Roles are read once and wrapped, so later role changes in the store are not seen
                // by this instance.
                if (role == null)
                {
                    role = new UserRoles(MainSystem.Context.Users.Roles.GetUserRoles(userId));
                }

                return role;
            }
        } // Role Sonu


        /// <summary>
        /// Kullanýcýnýn ayarlarý
        /// </summary>
        public UserSettings Settings
        {
            get
            {
                // Fetches the settings again on every read and overwrites the field. Callers
                // always see current values, but each read costs a lookup.
                settings = MainSystem.Context.Users.SettingsProvider.GetUserSettings(userId);
                return settings;
            }
        } // Settings Sonu

        /// <summary>
        /// Like Settings, each of these settings properties queries the provider on every read and
        /// keeps nothing.
        /// </summary>
        public UserSettingsTcell SettingsTcell
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsTcell(userId); }
        } // SettingsTcell Sonu

        public UserSettingsOTP SettingsOTP
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsOTP(userId); }
        } // SettingsOTP Sonu

        public UserSettingsAlert SettingsAlert
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsAlert(userId); }
        } // SettingsAlert Sonu

        public UserSettingsContact SettingsContact
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsContact(userId); }
        } // SettingsContact Sonu

        public UserSettingsFtp SettingsFtp
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsFtp(userId); }
        } // SettingsFtp Sonu
        public UserSettingsIYSOrgBrands UserSettingsIYSOrg
        {
            get { return MainSystem.Context.Users.SettingsProvider.UserSettingsIYSOrg_Get(userId); }
        } // UserSettingsIYSOrg Sonu
        public UserSettingsSubscription SettingsSubscription
        {
            get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsSubscription(userId); }
        } // SettingsSubscription Sonu

        public UserSettingsTcellLocationSms SettingsTcellLocationSms
        {
          get { return MainSystem.Context.Users.SettingsProvider.GetUserSettingsTcellLocationSms(userId); }
        } // SettingsTcellLocationSms Sonu

        public SMSCenter.Users.PermissionDb.UserPermissionSettings SettingsPermissionDb
        {
            get { return MainSystem.Context.Users.PermissionDb.UserPermissionSettings_Read(userId); }
        } // SettingsPermissionDb Sonu

        public OriginatorManager Originators
        {
            get
            {
                // Created once per user object, with this user as the owner; the Blacklist getter
                // below works the same way.
                if (originators == null)
                {
                    originators = new OriginatorManager(this);
                }
                return originators;
            }
        }

        public BlacklistManager Blacklist
        {
            get
            {
                if (blacklist == null)
                {
                    blacklist = new BlacklistManager(this);
                }
                return blacklist;
            }
        }

        /// <summary>
        /// User's general Address
        /// </summary>
        public Address Address
        {
            get
            {
                // Checked once without the lock and again after taking it, so only one thread
                // loads the address and later reads skip the lock. When no contact address is
                // stored for the user, a new address from CreateAddress is kept instead.
                if (address == null)
                {
                    try
                    {
                        Monitor.Enter(syncLock);
                        if (address == null)
                        {
                            if (MainSystem.Context.Users.Address.IsExist(userId, AddressType.ContactAddress))
                            {
                                address = MainSystem.Context.Users.Address.GetAddress(userId, AddressType.ContactAddress);
                            }
                            else
                            {
                                address = MainSystem.Context.Users.Address.CreateAddress();
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(syncLock);
                    }
                }
                return address;
            }

            set { address = value; }
        } // Address Sonu

        /// <summary>
        /// System unique identification
        /// </summary>
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// UserName can be duplicated on different reseller
        /// MSISDN
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string UserHint
        {
            // Joins the reseller id and the user name with a hyphen; for example, reseller 12 and
            // user name abc give 12-abc.
            get { return string.Format("{0}-{1}", resellerId, UserName);}
        } // UserHint Sonu

        /// <summary>
        /// PassWord
        /// </summary>
        public string Password
        {
            // Holds either the plain text or its MD5 hash, as IsClearPassWord tells.
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// PassWord is clear or not
        /// True: Clear
        /// False: MD5
        /// </summary>
        public bool IsClearPassWord
        {
            get { return isClearPassWord; }
            set { isClearPassWord = value; }
        }

        /// <summary>
        /// User's Group
        /// </summary>
        public string UserGroup
        {
            get { return userGroup; }
            set { userGroup = value; }
        }

        /// <summary>
        /// User's Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// User's SurName
        /// </summary>
        public string Surname
        {
            get { return surname; }
            set { surname = value; }
        }

        /// <summary>
        /// User's company
        /// </summary>
        public string Company
        {
            get { return company; }
            set { company = value; }
        }

        /// <summary>
        /// User's reseller
        /// </summary>
        public int ResellerId
        {
            get { return resellerId; }
            set { resellerId = value; }
        } // ResellerId Sonu

        /// <summary>
        /// Defines user's time zone.
        /// Ex: Europe/Istanbul
        /// </summary>
        public string TimeZoneId
        {
            get { return timeZoneId; }
            set { timeZoneId = value; }
        }

        /// <summary>
        /// Defines user's culture
        /// Ex: en-UK or tr-TR
        /// </summary>
        public string Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        /// <summary>
        /// Country Code
        /// Ex: TURKEY
        /// </summary>
        public string CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }

        /// <summary>
        /// Defines user gender.
        /// F: Female
        /// M: Male
        /// U: Unknown
        /// </summary>
        public Gender Gender
        {
            get { return gender; }
            set { gender = value; }
        }

        /// <summary>
        /// If user has any email
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// If User has telephone
        /// </summary>
        public string Telephone
        {
            get { return telephone; }
            set { telephone = value; }
        }

        public SecretQuestion SecretQuestion
        {
            get { return secretQuestion; }
                set { secretQuestion = value; }
        }

        public string SecretAnswer
        {
            get { return secretAnswer; }
            set { secretAnswer = value; }
        }

        /// <summary>
        /// Birth Date
        /// </summary>
        public DateTime BirthDate
        {
            get { return birthDate; }
            set { birthDate = value; }
        }

        /// <summary>
        /// Creation Date Time
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        /// <summary>
        /// Expire Date Time
        /// </summary>
        public DateTime ExpireDate
        {
            get { return expireDate; }
            set { expireDate = value; }
        }

        /// <summary>
        /// Suspend Date Time
        /// </summary>
        public DateTime SuspendDate
        {
            // For an inactive user, DateTime.MinValue here means an open-ended suspension;
            // GetUserStatus and SuspendUser both rely on this.
            get { return suspendDate; }
            set { suspendDate = value; }
        }

        /// <summary>
        /// Last Login Date Time
        /// </summary>
        public DateTime LastLoginDate
        {
            get { return lastLoginDate; }
            set { lastLoginDate = value; }
        }

        /// <summary>
        /// If user is active
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public Nullable<bool> IsAgent
        {
            get { return isAgent; }
            set { isAgent = value; }
        }
        /// <summary>
        /// If User is pending user.
        /// Pending user can not send SMS.
        /// </summary>
        public bool IsPendingUser
        {
            get { return isPendingUser; }
            set { isPendingUser = value; }
        } // IsPendingUser Sonu

        /// <summary>
        /// If User is expire.
        /// Expire user can not send SMS.
        /// </summary>
        public bool IsExpire
        {
            // DateTime.MinValue means the account never expires. Otherwise the user is expired
            // once the date is before the current UTC time; an expiry an hour ago gives true.
            get { return (expireDate != DateTime.MinValue && expireDate < DateTime.UtcNow); }
        } // IsExpire Sonu

        /// <summary>
        /// User need to activation
        /// </summary>
        public bool IsNeedActivation
        {
            // A negative user id marks an account that awaits activation, which GetUserStatus
            // reports as NeedActivation.
            get { return userId < 0; }
        } // IsNeedActivation Sonu

        /// <summary>
        /// MailToSms Gateway Entry
        /// </summary>
        public string MailToSmsAddress
        {
            get { return mailToSmsMailAddress; }
            set { mailToSmsMailAddress = value; }
        } // MailToSmsMailAddress Sonu

        public int BulkMailUserId
        {
            get
            {
                // Zero means not yet loaded, so a lookup that itself returns 0 is repeated on
                // every read.
                if (_bulkMailUserId == 0)
                {
                    _bulkMailUserId = MainSystem.Context.MailGateway.Mail.GetBulkMailUserId(this.UserId);
                }

                return _bulkMailUserId;
            }
        } // BulkMailUserId Sonu

        #endregion

        #region |  Private Fields  |

        /// <summary>
        /// Backing fields for the lazily loaded properties above, where null means not yet loaded.
        /// The exception is settings, which is overwritten on each read.
        /// </summary>
        private UserSettings settings;
        private List<DraftMessage> draftMessages;
        private OriginatorManager originators;
        private BlacklistManager blacklist;
        private Address address;

        #endregion
    } // Class Sonu
}
