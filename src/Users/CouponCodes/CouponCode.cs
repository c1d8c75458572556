/*
 * Maps one coupon row to and from the database through stored procedures called on
 * MainSystem.Context.Databases.System. Create, Update and Delete send values as parameters. Read
 * and GetNotUsed fill an instance from a result row through the shared _readParametersFromReader
 * mapping. The create/read/update/delete methods are internal, while GetNotUsed is public and
 * static, and it is the method CouponCodeProvider forwards to.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.Users.CouponCodes
{
    [Serializable]
    public class CouponCode
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public Nullable<int> CampaignId { get; set; }
        public string Code { get; set; }
        public bool IsUsed { get; set; }
        public string UsedFor { get; set; }
        public DateTime? UsedDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public DateTime? ExpireDate { get; set; }

        internal int Create()
        {
            // The @Id output parameter must stay first, because the code after the call reads the
            // new key back from parameters[0].
            SqlParameter[] parameters = {
			new SqlParameter("@Id", this.Id) {Direction = ParameterDirection.Output},
			new SqlParameter("@UserId", this.UserId),
			new SqlParameter("@CampaignId", this.CampaignId),
			new SqlParameter("@Code", this.Code),
			new SqlParameter("@IsUsed", this.IsUsed),
			new SqlParameter("@UsedFor", this.UsedFor),
			new SqlParameter("@UsedDate", this.UsedDate),
			new SqlParameter("@CreateDate", this.CreateDate),
			new SqlParameter("@UpdateDate", this.UpdateDate),
			new SqlParameter("@ExpireDate", this.ExpireDate),
		};

            int ret = MainSystem.Context.Databases.System.ExecuteNonQuery("CouponCodes_Create", CommandType.StoredProcedure, parameters);
            // This copies the key set by the procedure into this instance, and the cast needs the
            // procedure to return @Id as an int.
            this.Id = (int)parameters[0].Value;
            return ret;
        }

        /// <summary>
        /// Only the first row is used. When no row matches id, this instance is left unchanged.
        /// </summary>
        internal void Read(int id)
        {
            MainSystem.Context.Databases.System.ExecuteReader("CouponCodes_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new[] { new SqlParameter("@Id", id) },
                reader =>
                {
                    if (reader.Read())
                        _readParametersFromReader(reader, this);
                });
        }

        /// <summary>
        /// Every property is sent, keyed by this.Id, and the database helper's ExecuteNonQuery
        /// result is returned as is.
        /// </summary>
        internal int Update()
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("CouponCodes_Update", CommandType.StoredProcedure,
			new SqlParameter("@Id", this.Id),
			new SqlParameter("@UserId", this.UserId),
			new SqlParameter("@CampaignId", this.CampaignId),
			new SqlParameter("@Code", this.Code),
			new SqlParameter("@IsUsed", this.IsUsed),
			new SqlParameter("@UsedFor", this.UsedFor),
			new SqlParameter("@UsedDate", this.UsedDate),
			new SqlParameter("@CreateDate", this.CreateDate),
			new SqlParameter("@UpdateDate", this.UpdateDate),
			new SqlParameter("@ExpireDate", this.ExpireDate));

        }

        /// <summary>
        /// The row is deleted by the id argument, not this.Id, so any instance can delete any row.
        /// </summary>
        internal int Delete(int id)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("CouponCodes_Delete", CommandType.StoredProcedure, new SqlParameter("@Id", id));
        }

        /// <summary>
        /// The row must contain all ten columns, because SqlDataReader's indexer throws for a
        /// missing name. NULL becomes 0, an empty string or false for the non-nullable fields, and
        /// null for CampaignId and the four dates.
        /// </summary>
        private static void _readParametersFromReader(SqlDataReader reader, CouponCode instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value ? 0 : (int)reader["Id"]);
			instance.UserId = (reader["UserId"] == DBNull.Value ? 0 : (int)reader["UserId"]);
			instance.CampaignId = (reader["CampaignId"] == DBNull.Value ? (int?)null : (int)reader["CampaignId"]);
			instance.Code = (reader["Code"] == DBNull.Value ? "" : (string)reader["Code"]);
			instance.IsUsed = (reader["IsUsed"] == DBNull.Value ? false : (bool)reader["IsUsed"]);
			instance.UsedFor = (reader["UsedFor"] == DBNull.Value ? "" : (string)reader["UsedFor"]);
			// Dates pass through ToString and DateTime.Parse, so the conversion relies on the
			// current culture's date format.
			instance.UsedDate = (reader["UsedDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(reader["UsedDate"].ToString()));
			instance.CreateDate = (reader["CreateDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(reader["CreateDate"].ToString()));
			instance.UpdateDate = (reader["UpdateDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(reader["UpdateDate"].ToString()));
			instance.ExpireDate = (reader["ExpireDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(reader["ExpireDate"].ToString()));
		
       }

        /// <summary>
        /// Never returns null: with no row, the coupon has Id 0 and a null Code; with several rows, the
        /// last one wins.
        /// </summary>
        public static CouponCode GetNotUsed(int userId, string fixedMobilePhone)
        {
            CouponCode couponCode = new CouponCode();
            MainSystem.Context.Databases.System.ExecuteReader("CouponCode_GetNotUsed", CommandType.StoredProcedure, CommandBehavior.CloseConnection, 
            new SqlParameter[] { new SqlParameter("@UserId", userId), new SqlParameter("@FixedMobilePhone", fixedMobilePhone) },
                reader =>
                {
                    // A row whose Code column is NULL gives an empty string, so a null Code
                    // appears only when no row was read.
                    while (reader.Read())
                        _readParametersFromReader(reader, couponCode);
                });
            return couponCode;
        }
    }
}
