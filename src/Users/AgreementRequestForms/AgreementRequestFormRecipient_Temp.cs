/*
 * Holds one recipient row staged in a temporary table for an agreement request form: name and
 * contact fields, per-channel active flags, commercial and KVKK permission statuses, and the
 * creator. Create and Update send every field to stored procedures on the AddressBook database.
 * Read and the static lookups fill an instance through one shared row mapper,
 * _readParametersFromReader. Both permission statuses are stored as private bytes and exposed as
 * enums, so the database exchanges raw numbers while callers work with typed values. Each lookup
 * returns a new instance even when nothing matches, with its fields left at their defaults.
 */
using System;
using System.Data.SqlClient;
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.Users.AgreementRequestForms
{
    /// <summary>
    /// Kullanıcı artırma izin talebi mükerrerden faydalanmak için sınıf
    /// </summary>
    [Serializable]
    public class AgreementRequestFormRecipient_Temp
    {
        /// <summary>
        /// id
        /// </summary>
        public int ListRecipientId
        {
            get;
            set;
        }


        /// <summary>
        /// Kullanıcı ıd'sinin bulunduğu field
        /// </summary>
        public int UserId
        {
            get;
            set;
        }

        /// <summary>
        /// izin talep ıd'sinin bulunduğu field
        /// </summary>
        public int AgreementRequestFormId
        {
            get;
            set;
        }

        /// <summary>
        /// liste ıd'sinin bulunduğu field
        /// </summary>
        public int ListId
        {
            get;
            set;
        }

        /// <summary>
        /// İsim anında giden comlon
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Soyadı anında giden colon
        /// </summary>
        public string Surname
        {
            get;
            set;
        }

        /// <summary>
        /// Cep telefonu
        /// </summary>
        public string FixedMobilePhone
        {
            get;
            set;
        }

        /// <summary>
        /// Mail
        /// </summary>
        public string Email
        {
            get;
            set;
        }

        /// <summary>
        /// tc kimlik
        /// </summary>
        public string TcKimlik
        {
            get;
            set;
        }

        /// <summary>
        /// Cinsiyet
        /// </summary>
        public string Gender
        {
            get;
            set;
        }

        /// <summary>
        /// Sms aktif susturulma
        /// </summary>
        public bool IsActiveSms
        {
            get;
            set;
        }

        /// <summary>
        /// Mail aktif susturulmada
        /// </summary>
        public bool IsActiveMail
        {
            get;
            set;
        }

        /// <summary>
        /// Mms aktif susturulmada
        /// </summary>
        public bool IsActiveMms
        {
            get;
            set;
        }

        /// <summary>
        ///Ivr aktif susturulmada
        /// </summary>
        public bool IsActiveIvr
        {
            get;
            set;
        }

        /// <summary>
        /// Push aktif susturulmada
        /// </summary>
        public bool IsActivePush
        {
            get;
            set;
        }

        /// <summary>
        /// WhatsApp aktif susturulmada
        /// </summary>
        public bool IsActiveWhatsapp
        {
            get;
            set;
        }
        
        /// <summary>
        /// CallCenter aktif susturulmada
        /// </summary>
        public bool IsActiveCallCenter
        {
            get;
            set;
        }

        /// <summary>
        /// ozunluk izin durumu
        /// </summary>
        byte permissionStatus
        {
            // This raw byte sits behind PermissionStatus. Create and Update send it, and the row
            // mapper fills it, so the enum value is only built when the getter is read.
            get;
            set;
        }

        /// <summary>
        /// Ticari izin durumu
        /// </summary>
        public EPermissionStatus PermissionStatus
        {
            get
            {
                // The byte is converted through its decimal text. A stored 2 becomes "2", and
                // Enum.Parse turns that into the member whose value is 2. If no member has that
                // value, it returns an unnamed enum value instead of throwing.
                return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString());
            }
            set
            {
                // The cast keeps only the low byte of the enum value. Any enum value above 255
                // would wrap; for example, 257 would be stored as 1.
                permissionStatus = (byte)value;
            }
        }

        /// <summary>
        /// ozunluk condition
        /// </summary>
        public String PermissionDescription
        {
            get;
            set;
        }

        /// <summary>
        /// ozunluk kvkk'ye göre izin durumu
        /// </summary>
        byte kVKKPermissionStatus
        {
            // This raw byte sits behind KVKKPermissionStatus. It is sent and read as a number in
            // the same way as permissionStatus.
            get;
            set;
        }

        /// <summary>
        /// KVKK'ya göre izin durumlarına giren kodu
        /// </summary>
        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            get
            {
                // This uses the same route as PermissionStatus: the stored number is turned into
                // its decimal text and parsed back into EKVKKPermissionStatus. A stored 0, which
                // is also what a null column becomes, parses to the member with value 0 if there
                // is one.
                return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString());
            }
            set
            {
                // As with PermissionStatus, only the low byte of the enum value is stored.
                kVKKPermissionStatus = (byte)value;
            }
        }

        /// <summary>
        /// KVKK Kısaltması
        /// </summary>
        public String KVKKPermissionDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Kaydedilen kişi
        /// </summary>
        public int CreatedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Inserts the staged recipient. It returns the count reported by ExecuteNonQuery and
        /// stores the key generated by the procedure in ListRecipientId.
        /// </summary>
        internal int Create()
        {
            // @ListRecipientId is declared as output, so its current value is ignored and the
            // procedure returns the generated key in it. Strings fall back to DBNull, so null is
            // stored as SQL NULL. A bool is never null, so each channel flag is always sent as its
            // true or false value. The two statuses go out as raw bytes, not as enums.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ListRecipientId", ListRecipientId) {Direction = System.Data.ParameterDirection.Output},
                new SqlParameter("@UserId", UserId),
                new SqlParameter("@AgreementRequestFormId", AgreementRequestFormId),
                new SqlParameter("@ListId", ListId),
                new SqlParameter("@Name", Name ?? (object)DBNull.Value),
                new SqlParameter("@Surname", Surname ?? (object)DBNull.Value),
                new SqlParameter("@FixedMobilePhone", FixedMobilePhone ?? (object)DBNull.Value),
                new SqlParameter("@Email", Email ?? (object)DBNull.Value),
                new SqlParameter("@TcKimlik", TcKimlik ?? (object)DBNull.Value),
                new SqlParameter("@Gender", Gender ?? (object)DBNull.Value),
                new SqlParameter("@IsActiveSms", IsActiveSms == null ? (object)DBNull.Value : IsActiveSms),
                new SqlParameter("@IsActiveMail", IsActiveMail == null ? (object)DBNull.Value : IsActiveMail),
                new SqlParameter("@IsActiveMms", IsActiveMms == null ? (object)DBNull.Value : IsActiveMms),
                new SqlParameter("@IsActiveIvr", IsActiveIvr == null ? (object)DBNull.Value : IsActiveIvr),
                new SqlParameter("@IsActivePush", IsActivePush == null ? (object)DBNull.Value : IsActivePush),
                new SqlParameter("@IsActiveWhatsapp", IsActiveWhatsapp == null ? (object)DBNull.Value :IsActiveWhatsapp),
                new SqlParameter("@IsActiveCallCenter", IsActiveCallCenter == null ? (object)DBNull.Value : IsActiveCallCenter),
                new SqlParameter("@PermissionStatus", permissionStatus),
                new SqlParameter("@PermissionDescription", PermissionDescription ?? (object)DBNull.Value),
                new SqlParameter("@KVKKPermissionStatus", kVKKPermissionStatus),
                new SqlParameter("@KVKKPermissionDescription", KVKKPermissionDescription ?? (object)DBNull.Value),
                new SqlParameter("@CreatedBy", CreatedBy)
            };

            int res = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipient_Temp_Create", System.Data.CommandType.StoredProcedure, parameters);
            // Index 0 must stay the @ListRecipientId entry. The int cast only succeeds if the
            // procedure has set the output value.
            ListRecipientId = (int)parameters[0].Value;
            return res;
        }

        /// <summary>
        /// Fills this instance in place from the first returned row. If no row comes back, every
        /// field keeps whatever value it had before the call. Unlike the other members here, it
        /// runs against the System database rather than AddressBook.
        /// </summary>
        internal void Read(int listRecipientId)//okutmaya yarar
        {
            MainSystem.Context.Databases.System.ExecuteReader("AgreementRequestFormRecipient_Temp_Read", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
            {
                new SqlParameter("@ListRecipientId", listRecipientId)
            }, reader =>
            {
                // Only the first row is mapped; any further rows are ignored.
                if (reader.Read())
                    _readParametersFromReader(reader, this);
            });
        }

        /// <summary>
        /// Sends every field, keyed by the current ListRecipientId, including CreatedBy and both
        /// raw status bytes. Any field not set on the instance goes out as its default (0, false or
        /// NULL) and replaces the stored value. For this reason an instance is normally loaded in
        /// full before it is changed and saved.
        /// </summary>
        internal int Update()//güncelleme
        {
            // The parameter list matches Create's, except that @ListRecipientId is an ordinary
            // input here, so it identifies the row to update.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ListRecipientId", ListRecipientId),
                new SqlParameter("@UserId", UserId),
                new SqlParameter("@AgreementRequestFormId", AgreementRequestFormId),
                new SqlParameter("@ListId", ListId),
                new SqlParameter("@Name", Name ?? (object)DBNull.Value),
                new SqlParameter("@Surname", Surname ?? (object)DBNull.Value),
                new SqlParameter("@FixedMobilePhone", FixedMobilePhone ?? (object)DBNull.Value),
                new SqlParameter("@Email", Email ?? (object)DBNull.Value),
                new SqlParameter("@TcKimlik", TcKimlik ?? (object)DBNull.Value),
                new SqlParameter("@Gender", Gender ?? (object)DBNull.Value),
                new SqlParameter("@IsActiveSms", IsActiveSms == null ? (object)DBNull.Value : IsActiveSms),
                new SqlParameter("@IsActiveMail", IsActiveMail == null ? (object)DBNull.Value : IsActiveMail),
                new SqlParameter("@IsActiveMms", IsActiveMms == null ? (object)DBNull.Value : IsActiveMms),
                new SqlParameter("@IsActiveIvr", IsActiveIvr == null ? (object)DBNull.Value : IsActiveIvr),
                new SqlParameter("@IsActivePush", IsActivePush == null ? (object)DBNull.Value : IsActivePush),
                new SqlParameter("@IsActiveWhatsapp", IsActiveWhatsapp == null ? (object)DBNull.Value :IsActiveWhatsapp),
                new SqlParameter("@IsActiveCallCenter", IsActiveCallCenter == null ? (object)DBNull.Value : IsActiveCallCenter),
                new SqlParameter("@PermissionStatus", permissionStatus),
                new SqlParameter("@PermissionDescription", PermissionDescription ?? (object)DBNull.Value),
                new SqlParameter("@KVKKPermissionStatus", kVKKPermissionStatus),
                new SqlParameter("@KVKKPermissionDescription", KVKKPermissionDescription ?? (object)DBNull.Value),
                new SqlParameter("@CreatedBy", CreatedBy)
            };

            int res = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AgreementRequestFormRecipient_Temp_Update", System.Data.CommandType.StoredProcedure, parameters);
            // Because @ListRecipientId is an input parameter in this call, this reads back the
            // value that was sent, and ListRecipientId stays as it was.
            ListRecipientId = (int)parameters[0].Value;
            return res;
        }

        /// <summary>
        /// Maps one reader row onto an instance. Null id columns become 0, null text becomes an
        /// empty string, null flags become false and null status bytes become 0, so the enum
        /// getters then parse "0". Each column is cast directly, so the database types must come
        /// back as int, string, bool and byte, with the statuses as tinyint. Any other type makes
        /// the cast throw.
        /// </summary>
        static void _readParametersFromReader(SqlDataReader reader, AgreementRequestFormRecipient_Temp instance)
        {
            instance.ListRecipientId = reader["ListRecipientId"] == DBNull.Value ? (int)0 : (int)reader["ListRecipientId"];
            instance.UserId = reader["UserId"] == DBNull.Value ? (int)0 : (int)reader["UserId"];
            instance.AgreementRequestFormId = reader["AgreementRequestFormId"] == DBNull.Value ? (int)0 : (int)reader["AgreementRequestFormId"];
            instance.ListId = reader["ListId"] == DBNull.Value ? (int)0 : (int)reader["ListId"];
            instance.Name = reader["Name"] == DBNull.Value ? "" : (string)reader["Name"];
            instance.Surname = reader["Surname"] == DBNull.Value ? "" : (string)reader["Surname"];
            instance.FixedMobilePhone = reader["FixedMobilePhone"] == DBNull.Value ? "" : (string)reader["FixedMobilePhone"];
            instance.Email = reader["Email"] == DBNull.Value ? "" : (string)reader["Email"];
            instance.TcKimlik = reader["TcKimlik"] == DBNull.Value ? "" : (string)reader["TcKimlik"];
            instance.Gender = reader["Gender"] == DBNull.Value ? "" : (string)reader["Gender"];
            instance.IsActiveSms = reader["IsActiveSms"] == DBNull.Value ? false : (bool)reader["IsActiveSms"];
            instance.IsActiveMail = reader["IsActiveMail"] == DBNull.Value ? false : (bool)reader["IsActiveMail"];
            instance.IsActiveMms = reader["IsActiveMms"] == DBNull.Value ? false : (bool)reader["IsActiveMms"];
            instance.IsActiveIvr = reader["IsActiveIvr"] == DBNull.Value ? false : (bool)reader["IsActiveIvr"];
            instance.IsActivePush = reader["IsActivePush"] == DBNull.Value ? false : (bool)reader["IsActivePush"];
            instance.IsActiveWhatsapp = reader["IsActiveWhatsapp"] == DBNull.Value ? false : (bool)reader["IsActiveWhatsapp"];
            instance.IsActiveCallCenter = reader["IsActiveCallCenter"] == DBNull.Value ? false : (bool)reader["IsActiveCallCenter"];
            instance.permissionStatus = reader["PermissionStatus"] == DBNull.Value ? (byte)0 : (byte)reader["PermissionStatus"];
            instance.kVKKPermissionStatus = reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)0 : (byte)reader["KVKKPermissionStatus"];
            // The description columns are read too, so a later Update keeps the stored text.
            instance.PermissionDescription = reader["PermissionDescription"] == DBNull.Value ? null : (string)reader["PermissionDescription"];
            instance.KVKKPermissionDescription = reader["KVKKPermissionDescription"] == DBNull.Value ? null : (string)reader["KVKKPermissionDescription"];
            // CreatedBy falls back to 0 like the other id columns.
            instance.CreatedBy = reader["CreatedBy"] == DBNull.Value ? 0 : (int)reader["CreatedBy"];
        }

        /// <summary>
        /// Kullanıcı ıd'li alandan gelen değerlere göre izin talep ıd'li, sabit numata alanından gelen değerlere göre liste çeviriyoruz
        /// </summary>
        /// <param name="agreementRequestFormId"></param>
        /// <param name="fixedMobilePhone"></param>
        /// <returns></returns>
        public static AgreementRequestFormRecipient_Temp ReadByFixedMobilePhoneAndPermitRequestFormId(int agreementRequestFormId, string fixedMobilePhone)
        {
            // Looks up the staged row for one phone number on one form. Only the first matching
            // row is mapped. If nothing matches, the returned instance has ListRecipientId 0, null
            // strings and false flags.
            AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp = new AgreementRequestFormRecipient_Temp();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AgreementRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormId", System.Data.CommandType.StoredProcedure,
                System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
                {
                    new SqlParameter("@AgreementRequestFormId", agreementRequestFormId),
                    new SqlParameter("@FixedMobilePhone", fixedMobilePhone)
                }, reader =>
                {
                    // A row that does match goes through the shared mapper, so its null text
                    // columns arrive as empty strings rather than null.
                    if (reader.Read())
                        _readParametersFromReader(reader, agreementRequestFormRecipient_Temp);
                });

            return agreementRequestFormRecipient_Temp;
        }

        /// <summary>
        /// ID kullanıcı ıd'li alandan gelen değerlere göre izin talep ıd'li, sabit numata alanından gelen değerlere göre liste çeviriyoruz ode. 
        /// </summary>
        /// <param name="agreementRequestFormId"></param>
        /// <param name="fixedMobilePhone"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        public static AgreementRequestFormRecipient_Temp ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId(int agreementRequestFormId, string fixedMobilePhone, int listId)
        {
            // Adds ListId to the phone-and-form lookup. As in the other lookups, only the first
            // row is mapped, and a miss returns the default instance.
            AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp = new AgreementRequestFormRecipient_Temp();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AgreementRequestFormRecipient_Temp_ReadByFixedMobilePhoneAndPermitRequestFormIdAndListId", System.Data.CommandType.StoredProcedure,
                System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
                {
                    new SqlParameter("@AgreementRequestFormId", agreementRequestFormId),
                    new SqlParameter("@FixedMobilePhone", fixedMobilePhone),
                    new SqlParameter("@ListId", listId)
                }, reader =>
                {
                    if (reader.Read())
                        _readParametersFromReader(reader, agreementRequestFormRecipient_Temp);
                });

            return agreementRequestFormRecipient_Temp;
        }

        /// <summary>
        /// liste id ile kayıt ıd'li alandan gelen değerlere göre liste çeviriyoruz
        /// </summary>
        /// <param name="agreementRequestFormId"></param>
        /// <param name="listId"></param>
        /// <returns></returns>
        public static AgreementRequestFormRecipient_Temp ReadByAgreementRequestFormIdAndListId(int agreementRequestFormId, int listId)
        {
            // Returns one staged row of the form within the given list. If the list holds several
            // recipients, the first row in the procedure's result order is the one returned.
            AgreementRequestFormRecipient_Temp agreementRequestFormRecipient_Temp = new AgreementRequestFormRecipient_Temp();

            MainSystem.Context.Databases.AddressBook.ExecuteReader(
                "AgreementRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListId",
                System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
                {
                    new SqlParameter("@AgreementRequestFormId", agreementRequestFormId),
                    new SqlParameter("@ListId", listId)
                },
                reader =>
                {
                    // If no row is returned, the caller gets a fresh instance whose
                    // ListRecipientId is 0.
                    if (reader.Read())
                    {
                        _readParametersFromReader(reader, agreementRequestFormRecipient_Temp);
                    }
                       
                });

            return agreementRequestFormRecipient_Temp;
        }

        /// <summary>
        /// Sadece kullanıcı ıd'li alandan gelen değerlere göre izin talep ıd'li, liste çeviriyoruz
        /// </summary>
        /// <param name="agreementRequestFormId"></param>
        /// <param name="listId"></param>
        /// <param name="listRecipientId"></param>
        /// <returns></returns>
        public static AgreementRequestFormRecipient_Temp ReadByAgreementRequestFormIdAndListIdAndListRecipientId(int agreementRequestFormId, int listId, int listRecipientId)
        {
            // Looks up by form, list and recipient key together. As in the other lookups, only the
            // first row is mapped, and a miss returns a fresh instance with default values.
            AgreementRequestFormRecipient_Temp permitRequestFormRecipient_Temp = new AgreementRequestFormRecipient_Temp();

            MainSystem.Context.Databases.AddressBook.ExecuteReader(
                "AgreementRequestFormRecipient_Temp_ReadByPermitRequestFormIdAndListIdAndListRecipientId",
                System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.CloseConnection, new SqlParameter[]
                {
                    new SqlParameter("@AgreementRequestFormId", agreementRequestFormId),
                    new SqlParameter("@ListId", listId),
                    new SqlParameter("@ListRecipientId", listRecipientId)
                },
                reader =>
                {
                    // Here the matched row is copied into the instance created above, and that
                    // instance is returned whether or not a row was found.
                    if (reader.Read())
                    {
                        _readParametersFromReader(reader, permitRequestFormRecipient_Temp);
                    }

                });

            return permitRequestFormRecipient_Temp;
        }
    }
}
