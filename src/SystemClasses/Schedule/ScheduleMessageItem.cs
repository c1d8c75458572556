/*
 * Maps rows returned by the ScheduleMessageItem stored procedures in the system database. Each row
 * has a schedule message id, a message type, and a reference id with a reference table name.
 * AddParameters builds parameters per call mode, Create and Read use them, and a private reader
 * helper fills the properties. GetListByScheduleId returns raw rows as a DataTable instead of
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMFNET.CommonLibrary.Data;
using System.Data.SqlClient;
using SMSCenter.Gateway.MessageTypes;
using System.Data;
using SMSCenter.Gateway;

namespace SMSCenter.SystemClasses.Schedule
{
    /// <summary>
    /// Deriving from MarshalByRefObject means callers in another application domain reach an
    /// instance through a proxy rather than a copy.
    /// </summary>
    public class ScheduleMessageItem : MarshalByRefObject
    {
        public int ItemId { get; set; }
        public int ScheduleMessageId { get; set; }
		private byte messageType;
        public MessageType MessageType 
        {
            // Enum.Parse on the byte's decimal text yields the MessageType with that numeric
            // value.
            get { return (MessageType)Enum.Parse(typeof(MessageType), messageType.ToString()); }
            set { messageType = (byte)value; }
        }
        public int ReferenceId { get; set; }
        public string ReferenceTable { get; set; }
		
		public  List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
			List<SqlParameter> _prmList = new List<SqlParameter>();

			if (addParam == DalAddParameters.AddLinkParams)
            {
                _prmList.Add(new SqlParameter("@ItemId", ItemId) { Direction = ParameterDirection.InputOutput });
            }
		    else if (addParam == DalAddParameters.AddKeyParams || addParam == DalAddParameters.GetListParams)
            {
                _prmList.Add(new SqlParameter("@ItemId", ItemId) { Direction = ParameterDirection.Input });
            }
            if (addParam == DalAddParameters.AddKeyParams || addParam == DalAddParameters.AddLinkParams)
            {
				_prmList.Add(new SqlParameter("@ScheduleMessageId", ScheduleMessageId) { Direction = ParameterDirection.Input });
				// This passes the MessageType property, not the backing byte field.
				_prmList.Add(new SqlParameter("@MessageType", MessageType) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@ReferenceId", ReferenceId) { Direction = ParameterDirection.Input });
				_prmList.Add(new SqlParameter("@ReferenceTable", ReferenceTable) { Direction = ParameterDirection.Input });

            }
			
            return _prmList;
        }
		
        /// <summary>
        /// No DBNull checks are made, so a NULL in any column makes its cast throw
        /// InvalidCastException. MessageType must come back as tinyint for the byte cast.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, ScheduleMessageItem instance)
        {		
			instance.ItemId = (int)_reader["ItemId"];
			instance.ScheduleMessageId = (int)_reader["ScheduleMessageId"];
			instance.messageType = (byte)_reader["MessageType"];
			instance.ReferenceId = (int)_reader["ReferenceId"];
			instance.ReferenceTable = (string)_reader["ReferenceTable"];
		
        }
		
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
		
        public int Create()
        {
            List<SqlParameter> prmList = AddParameters(DalAddParameters.AddLinkParams);

            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("ScheduleMessageItem_Create", CommandType.StoredProcedure, prmList.ToArray());
            ItemId = (int)prmList[0].Value;

            return result;
        }

        public void Read(int itemId)
        {
            this.ItemId = itemId;
            this.Read();
        }
		
        public void Read()
        {
            List<SqlParameter> prmList = AddParameters(DalAddParameters.GetListParams);

            MainSystem.Context.Databases.System.ExecuteReader("ScheduleMessageItem_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, prmList.ToArray(),
                delegate(SqlDataReader _reader)
                {
                    
                    // Only the first row is used; with no row, the properties stay unchanged.
                    if (_reader.Read())
                    {
                        ReadParametersFromReader(_reader);
                    }

                });

        }
		
        /// <summary>
        /// Returns all rows for scheduleMessageId as a DataTable.
        /// </summary>
        public static DataTable GetListByScheduleId(int scheduleMessageId)
        {
            List<SqlParameter> _prmList = new List<SqlParameter>();
			_prmList.Add(new SqlParameter("@ScheduleMessageId", scheduleMessageId) { Direction = ParameterDirection.Input });

            return MainSystem.Context.Databases.System.ExecuteDataTable("ScheduleMessageItem_GetListByScheduleMessageId", CommandType.StoredProcedure, _prmList.ToArray());
        }
	}
}
