/*
 * Reads and changes user credit. GetUserCreditResult builds a CreditResult from the output
 * parameters of a stored procedure. AddCreditRecord inserts a record and returns its new id.
 * ChangeCreditRecord rewrites one record's value and then shifts the running CreditResult of that
 * record and every later record of the same user, along with the user's load or expend total.
 * DeleteCreditRecord first zeroes a record through ChangeCreditRecord and then deletes the row,
 * all inside one transaction. GetTurkcellCredit asks a gateway for a fresh balance at most once an
 * hour, and otherwise returns the value already stored in the user's settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SMSCenter.Users.Configs;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users.Roles;
using System.Transactions;

namespace SMSCenter.Users.Credits
{
	[Serializable]
	public class CreditResult
	{
		/// <summary>
		/// Load and expend are kept separately, and the balance is derived from them by Current.
		/// </summary>
		private decimal load;
		private decimal expend;
		private DateTime calculateDate;
		internal CreditResult(decimal load, decimal expend, DateTime calculateDate)
		{
			this.load = load;
			this.expend = expend;
			this.calculateDate = calculateDate;
		}

		public string MainAmount;
	    public string SmsDedicated;
	    public string MmsDedicated;

		public decimal Load
		{
			get { return load; }
            set { load = value; }
		}
		public decimal Expend
		{
			get { return expend; }
            set { expend = value; }
		}
		public decimal Current
		{
			// For example, a load of 150.00 and an expend of 40.00 give a Current of 110.00.
			get { return load - expend; }
		}

	    public DateTime CalculateDate
	    {
	        get { return calculateDate; }
	        set { calculateDate = value; }
	    }
	}

	public class CreditProvider : ServiceBase
	{
		public CreditProvider()
		{
		}
        public CreditResult GetTurkcellCredit(User smscUser)
		{
            UserSettings settings = smscUser.Settings;
            UserSettingsTcell settingsTcell = smscUser.SettingsTcell;
            // The gateway is queried only when there has been no earlier query or when the last
            // one is more than an hour old in UTC. Otherwise, the stored amount and its query time
            // are returned unchanged.
            if (settingsTcell.TurkcellKrediLastQuery == DateTime.MinValue || settingsTcell.TurkcellKrediLastQuery.AddHours(1) < DateTime.UtcNow)
			{
                string route = "/tr/gsm/532";
                // Uses a fixed route with the user's gateway group and takes the first valid
                // gateway for normal-priority SMS.
                string gatewayName = MainSystem.Context.Gateway.Router.FindValidGateways(route, settings.ConfigRouteGatewayGroup, "sms", Gateway.Messages.MessagePriority.Normal)[0];
                
                // This call is expected to update settingsTcell in place, because the next line
                // reads TurkcellKrediMA from it and stamps the current time.
                MainSystem.Context.Gateway.GatewayCollection.Gateways[gatewayName].SetCreditResult(settingsTcell);
                return new CreditResult(settingsTcell.TurkcellKrediMA, decimal.Zero, DateTime.UtcNow);
			}
            return new CreditResult(settingsTcell.TurkcellKrediMA, decimal.Zero, settingsTcell.TurkcellKrediLastQuery);

		}
		public CreditResult GetUserCreditResult(int userId)
		{
			// This is the fallback result when the procedure reports no expend total: zeros with
			// DateTime.MinValue as the date.
			CreditResult creditResult = new CreditResult(0, 0, DateTime.MinValue);

			string commandText = "crdGetUserCreditResult";
			#region sqlparameter...
			SqlParameter pExpendTotal=new SqlParameter("@ExpendTotal", SqlDbType.Decimal);
			// A scale of 2 keeps two decimal places in the returned totals, matching the
			// decimal(10,2) values used by the credit tables.
			pExpendTotal.Scale = 2;
			pExpendTotal.Direction = ParameterDirection.Output;
			SqlParameter pLoadTotal = new SqlParameter("@LoadTotal", SqlDbType.Decimal);
			pLoadTotal.Scale = 2;
			pLoadTotal.Direction = ParameterDirection.Output;
			SqlParameter pCalculateDateTime= new SqlParameter("@CalculateDateTime", SqlDbType.DateTime);
			pCalculateDateTime.Direction = ParameterDirection.Output;
			#endregion
			MainSystem.Context.Databases.System.ExecuteScalar(commandText, CommandType.StoredProcedure,
				new SqlParameter("@UserId", userId),
				pExpendTotal,
				pLoadTotal,
				pCalculateDateTime);
			// Only the expend output is tested for DBNull, and the load and date outputs are then
			// cast directly. So when expend is set, those two outputs must be non-null, or the
			// casts throw.
			if (!Convert.IsDBNull(pExpendTotal.Value))
			{
				creditResult.CalculateDate = (DateTime)pCalculateDateTime.Value;
				creditResult.Expend = (decimal)pExpendTotal.Value;
				creditResult.Load = (decimal)pLoadTotal.Value;
			}
			return creditResult;
		}
		public int AddCreditRecord(int userId, CreditType creditType, bool isLoad, string remoteId, string comment, decimal creditValue,bool updateCacheUser)
		{
			SqlParameter pCreditType = new SqlParameter("@CreditType", (int)creditType);
			SqlParameter pIsLoad = new SqlParameter("@IsLoad", isLoad);
			SqlParameter pUserId = new SqlParameter("@UserId", userId);
			SqlParameter pRemoteId = new SqlParameter("@RemoteId", remoteId);
			SqlParameter pComment = new SqlParameter("@Comment", comment);
			SqlParameter pCreditValue = new SqlParameter("@CreditValue", creditValue);
			SqlParameter pCreditRecordId = new SqlParameter("@CreditRecordId", SqlDbType.Int);
			pCreditRecordId.Direction = ParameterDirection.Output;
			MainSystem.Context.Databases.System.ExecuteScalar("crdAddCreditRecord", CommandType.StoredProcedure,
				pUserId, pCreditType, pIsLoad, pRemoteId, pComment, pCreditValue, pCreditRecordId);
			// The stored procedure fills the record id through the output parameter, so the scalar
			// result of ExecuteScalar is not used.
			return (int)pCreditRecordId.Value;
		}
		public int AddCreditRecord(int userId, CreditType creditType, bool isLoad, string remoteId, string comment, decimal creditValue)
		{
			SqlParameter pCreditType = new SqlParameter("@CreditType", (int)creditType);
			SqlParameter pIsLoad = new SqlParameter("@IsLoad", isLoad);
			SqlParameter pUserId = new SqlParameter("@UserId", userId);
			SqlParameter pRemoteId = new SqlParameter("@RemoteId", remoteId);
			SqlParameter pComment = new SqlParameter("@Comment", comment);
			SqlParameter pCreditValue = new SqlParameter("@CreditValue", creditValue);
			SqlParameter pCreditRecordId = new SqlParameter("@CreditRecordId", SqlDbType.Int);
			pCreditRecordId.Direction = ParameterDirection.Output;
			MainSystem.Context.Databases.System.ExecuteScalar("crdAddCreditRecord", CommandType.StoredProcedure,
				pUserId, pCreditType, pIsLoad, pRemoteId, pComment, pCreditValue, pCreditRecordId);
		
			return (int)pCreditRecordId.Value;
		}
		public void ChangeCreditRecord(int creditRecordId, decimal newValue, string comment)
		{
			// The difference is old minus new value. Example: a record changed from 100.00 to
			// 80.00 gives 20.00, which is taken off CreditResult (added to it for an expense) on this
			// and every later record of the user, and taken off LoadTotal or ExpendTotal.
			string commandText = @"
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- ışlemler sırasında kullanıcak değişkenler.
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- hareketin sahibi olan kullanıcı.
			DECLARE @UserId int;
			-- hareketin degeri ile yeni degeri arasındaki fark.
			DECLARE @AbsoluteValue decimal(10,2);
			-- hareket yüklememi boşatmamamı ona bakalım.
			DECLARE @IsLoad bit;

			-- gecici bunlar sqlparameter olarak gelecek.
			-- DECLARE @NewValue decimal(10,2);
			-- DECLARE @RecordId int;
			-- DECLARE @Comment nvarchar(255);


			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- Diğer işlemlere refrans oluşturacak değerleri alalım.
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			SELECT
				@UserId=UserId,
				@IsLoad=IsLoad,
				@AbsoluteValue=(CreditValue-@NewValue)
			FROM
				CreditRecords
			WHERE
				CreditRecordId=@RecordId;

			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- şimdi hedef kayıdın değerini set edelim.
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			UPDATE
				CreditRecords
			SET
				CreditValue=@NewValue,
				[Comment]=[Comment]+ISNULL(@Comment,'')
			WHERE
				CreditRecordId=@RecordId;

			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- şimdi bu kullanıcıya ait bu ve bundan sonraki tüm harektlerin result satrını güncelleyelim.
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			UPDATE
				CreditRecords
			SET
				CreditResult=CreditResult-(CASE WHEN @IsLoad=1 THEN @AbsoluteValue ELSE -@AbsoluteValue END)
			WHERE
				UserId=@UserId AND
				CreditRecordId>=@RecordId;
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			-- şimdide creditResult Tablosunu güncelleyelim.
			-- //////////////////////////////////////////////////////////////////////////////////////////////
			IF(@IsLoad=1)
				UPDATE CreditResult SET LoadTotal=LoadTotal-@AbsoluteValue
				WHERE UserId=@UserId;
			ELSE
				UPDATE CreditResult SET ExpendTotal=ExpendTotal-@AbsoluteValue
				WHERE UserId=@UserId;

			";
			// The script runs three UPDATE statements, and the scope makes them commit or roll
			// back together. Without ts.Complete, disposing the scope rolls back.
			using (var ts = new TransactionScope())
			{
				try
				{
					MainSystem.Context.Databases.System.ExecuteNonQuery(commandText,
						CommandType.Text,
						new SqlParameter("@RecordId", creditRecordId),
						new SqlParameter("@NewValue", newValue),
						new SqlParameter("@Comment", comment));
				}
				catch (Exception ex)
				{
					Log.Error(string.Format("EX creditprovider: An error occurred while changing credit record. From: '{0}' To '{1}'.",
						creditRecordId,
						newValue),
						ex);
					// The exception is rethrown after logging, so Complete is skipped and the
					// scope rolls back.
					throw;
				}
				ts.Complete();
				Log.WarnFormat("OK creditprovider: Credit record '{0}' has been changed to '{1}'.",
						creditRecordId,
						newValue);
			}
		}
		public void DeleteCreditRecord(int creditRecordId)
		{
			// ChangeCreditRecord opens its own TransactionScope, which by default joins this
			// ambient one. Its Complete alone therefore does not commit, and a failed DELETE
			// undoes the zeroing too.
			using (var ts = new TransactionScope())
			{
				try
				{
					// Changing the value to zero first takes the record's whole value off the
					// later running results and off the user's total, so deleting the row leaves
					// those figures consistent. For example, a 30.00 load lowers later results and
					// LoadTotal by 30.00.
					ChangeCreditRecord(creditRecordId, decimal.Zero, string.Empty);
					string commandText = "DELETE FROM CreditRecords WHERE CreditRecordId=@CreditRecordId";
					MainSystem.Context.Databases.System.ExecuteNonQuery(commandText,
						CommandType.Text,
						new SqlParameter("@CreditRecordId", creditRecordId));
				}
				catch (Exception ex)
				{
					Log.Error(string.Format("EX creditprovider: An error occurred while removing credit record '{0}'.",
					creditRecordId),
						ex);
					throw;
				}
				ts.Complete();
				Log.WarnFormat("OK creditprovider: Credit record '{0}' has been removed.",
					creditRecordId);
			}
		}
	}
}
