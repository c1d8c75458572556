/*
 * Wraps the CRM stored procedures on Databases.System for CRM records and the documents attached
 * to them. Each write sends the entity's fields as SqlParameters and returns the ExecuteNonQuery
 * result, or 0 after an exception has been caught and logged. Inserts copy the database-generated
 * id back into the passed object through an output parameter. Reads build a fresh object or list
 * before querying and map NULL columns to 0, DateTime.MinValue, an empty string or the enum's
 * Other member.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using static MainSystem.Context;
using static SMSCenter.SystemClasses.LogManager;
namespace SMSCenter.Users.CRM
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain use an instance
    /// by reference through .NET remoting rather than receiving a copy.
    /// </summary>
    public class CRMProvider : MarshalByRefObject
    {
        #region CRMRecord Operations
        /// <summary>
        /// Returns the ExecuteNonQuery result on success and 0 after a caught exception.
        /// record.RecordId is overwritten with the new id only when both the procedure call and the
        /// cast below succeed.
        /// </summary>
        public int InsertCRMRecord(CRMRecord record)
        {
            try
            {
                // An output parameter has no value to infer a type from, so SqlDbType.Int is set
                // explicitly. Its Value is filled in only after the procedure has run.
                SqlParameter _recordIdInput = new SqlParameter() { ParameterName = "@RecordId", Direction = ParameterDirection.Output, SqlDbType = SqlDbType.Int };
                // RelationType is cast to byte so the enum reaches the procedure as its numeric
                // value in a tinyint parameter.
                int tmp = Databases.System.ExecuteNonQuery("CRMRecord_Create", CommandType.StoredProcedure, _recordIdInput, new SqlParameter("@UserId", record.UserId), new SqlParameter("@SupportUserId", record.SupportUserId), new SqlParameter("@RelationDate", record.RelationDate), new SqlParameter("@RelationType", (byte)record.RelationType), new SqlParameter("@Title", record.Title), new SqlParameter("@Description", record.Description));
                // This line reads the output after ExecuteNonQuery returns. If the procedure
                // leaves it as DBNull, the int cast throws, which lands in the catch below and
                // yields 0.
                record.RecordId = (int)_recordIdInput.Value;
                SystemLog.InfoFormat("CRMRecord tablosuna CRM kaydı oluşturuldu supportuserId:'{0}' ", record.SupportUserId);
                return tmp;
            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMRecord tablosuna CRM kaydı oluşturulamadı supportuserId:'" + record.SupportUserId.ToString() + "' ", ex);
            }
            // Reached only when the catch ran, so a 0 from this line stands for a failure that has
            // already been logged.
            return 0;
        }
        public int UpdateCRMRecord(CRMRecord record)
        {
            try
            {
                int tmp = Databases.System.ExecuteNonQuery("CRMRecord_Update", CommandType.StoredProcedure, new SqlParameter("@RecordId", record.RecordId), new SqlParameter("@UserId", record.UserId), new SqlParameter("@SupportUserId", record.SupportUserId), new SqlParameter("@RelationDate", record.RelationDate), new SqlParameter("@RelationType", (byte)record.RelationType), new SqlParameter("@Title", record.Title), new SqlParameter("@Description", record.Description));
                SystemLog.InfoFormat("CRMRecord tablosuna CRM kaydı güncellendi. RecordId:'{0}' supportuserId:'{1}' ", record.RecordId, record.SupportUserId);
                return tmp;
            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMRecord tablosuna CRM kaydı güncellenemedi. RecordId:'" + record.RecordId.ToString() + "' supportuserId:'" + record.SupportUserId.ToString() + "' ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Only record.RecordId reaches CRMRecord_Delete. SupportUserId is used just in the log
        /// messages.
        /// </summary>
        public int DeleteCRMRecord(CRMRecord record)
        {
            try
            {
                int tmp = Databases.System.ExecuteNonQuery("CRMRecord_Delete", CommandType.StoredProcedure, new SqlParameter("@RecordId", record.RecordId));
                SystemLog.InfoFormat("CRMRecord tablosunda CRM kaydı silindi. RecordId:'{0}' supportuserId:'{1}' ", record.RecordId, record.SupportUserId);
                return tmp;
            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMRecord tablosunda CRM kaydı silinemedi. RecordId:'" + record.RecordId.ToString() + "' supportuserId:'" + record.SupportUserId.ToString() + "' ", ex);
            }
            return 0;
        }
        /// <summary>
        /// _record is created before the query, so a missing row or a caught failure still returns
        /// an object rather than null. With no row, RecordId is 0 and Title and Description stay
        /// null, because the "" defaults below apply only to NULL columns of a row that was read.
        /// </summary>
        public CRMRecord ReadCRMRecord(int recordId)
        {
            CRMRecord _record = new CRMRecord();
            try
            {
                Databases.System.ExecuteReader("CRMRecord_Read", CommandType.StoredProcedure, CommandBehavior.Default, new SqlParameter[] { new SqlParameter("@RecordId", recordId) }, _reader =>
                {
                    // An if rather than a while, so only the first row of the result is mapped.
                    if (_reader.Read())
                    {
                        _record.RecordId = ((_reader["RecordId"] == DBNull.Value) ? 0 : (int)_reader["RecordId"]);
                        _record.UserId = ((_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"]);
                        _record.SupportUserId = ((_reader["SupportUserId"] == DBNull.Value) ? 0 : (int)_reader["SupportUserId"]);
                        _record.RelationDate = ((_reader["RelationDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["RelationDate"]);
                        // The column must arrive as a tinyint for the (byte) unbox to work. The
                        // byte is turned into its decimal text and parsed back, so 3 becomes "3"
                        // and then the CRMRelationType value 3; a number with no named member
                        // still parses to that numeric value. If a cast in this block throws, the
                        // fields set before it stay on the returned record.
                        _record.RelationType = ((_reader["RelationType"] == DBNull.Value) ? CRMRelationType.Other : (CRMRelationType)Enum.Parse(typeof(CRMRelationType), ((byte)_reader["RelationType"]).ToString()));
                        _record.Title = ((_reader["Title"] == DBNull.Value) ? "" : (string)_reader["Title"]);
                        _record.Description = ((_reader["Description"] == DBNull.Value) ? "" : (string)_reader["Description"]);
                    }
                });

            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMRecord tablosundan CRM kaydı okunamadı. RecordId:'" + recordId.ToString() + "' ", ex);
            }
            return _record;
        }
        /// <summary>
        /// Returns every row CRMRecord_GetList_ByUserId yields for the user, or an empty list when
        /// none match or the query fails before the first row.
        /// </summary>
        public List<CRMRecord> GetListCRMRecord_ByUserId(int userId)
        {
            List<CRMRecord> _recordList = new List<CRMRecord>();
            try
            {
                Databases.System.ExecuteReader("CRMRecord_GetList_ByUserId", CommandType.StoredProcedure, CommandBehavior.Default, new SqlParameter[] { new SqlParameter("@UserId", userId) }, _reader =>
                {
                    while (_reader.Read())
                    {
                        CRMRecord _record = new CRMRecord();
                        _record.RecordId = ((_reader["RecordId"] == DBNull.Value) ? 0 : (int)_reader["RecordId"]);
                        _record.UserId = ((_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"]);
                        _record.SupportUserId = ((_reader["SupportUserId"] == DBNull.Value) ? 0 : (int)_reader["SupportUserId"]);
                        _record.RelationDate = ((_reader["RelationDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["RelationDate"]);
                        _record.RelationType = ((_reader["RelationType"] == DBNull.Value) ? CRMRelationType.Other : (CRMRelationType)Enum.Parse(typeof(CRMRelationType), ((byte)_reader["RelationType"]).ToString()));
                        _record.Title = ((_reader["Title"] == DBNull.Value) ? "" : (string)_reader["Title"]);
                        _record.Description = ((_reader["Description"] == DBNull.Value) ? "" : (string)_reader["Description"]);
                        // Unlike ReadCRMRecord, each row also fetches its support user through
                        // MainSystem.Context.Users.GetUser, one call per row. An exception there
                        // ends the loop, and the method then returns only the rows already added.
                        _record.SupportUser = MainSystem.Context.Users.GetUser(_record.SupportUserId);
                        _recordList.Add(_record);
                    }
                });

            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMRecord tablosundan CRM kaydı okunamadı. UserId:'" + userId.ToString() + "' ", ex);
            }
            return _recordList;
        }

        #endregion

        #region CRMDocument Operations
        public int InsertCRMDocument(CRMDocument document)
        {
            try
            {
                SqlParameter _documentIdInput = new SqlParameter() { ParameterName = "@DocumentId", Direction = ParameterDirection.Output, SqlDbType = SqlDbType.Int };
                int tmp = Databases.System.ExecuteNonQuery("CRMDocument_Create", CommandType.StoredProcedure, _documentIdInput, new SqlParameter("@RecordId", document.RecordId), new SqlParameter("@DocumentType", (byte)document.DocumentType), new SqlParameter("@DocumentName", document.DocumentName), new SqlParameter("@DocumentPath", document.DocumentPath));
                document.DocumentId = (int)_documentIdInput.Value;
                SystemLog.InfoFormat("CRMDocument tablosuna document kaydı oluşturuldu recordId:'{0}' ", document.RecordId);
                return tmp;
            }
            catch (Exception)
            {
                // This failure path logs only the record id, at info level and without the
                // exception object.
                SystemLog.InfoFormat("CRMDocument tablosuna document kaydı oluşturulamadı recordId:'{0}' ", document.RecordId);
            }
            return 0;
        }
        /// <summary>
        /// This overload of UpdateCRMRecord is chosen when the argument is a CRMDocument. It
        /// updates the document row keyed by DocumentId with all of its columns.
        /// </summary>
        public int UpdateCRMRecord(CRMDocument document)
        {
            try
            {
                int tmp = Databases.System.ExecuteNonQuery("CRMDocument_Update", CommandType.StoredProcedure, new SqlParameter("@DocumentId", document.DocumentId), new SqlParameter("@RecordId", document.RecordId), new SqlParameter("@DocumentType", (byte)document.DocumentType), new SqlParameter("@DocumentName", document.DocumentName), new SqlParameter("@DocumentPath", document.DocumentPath));
                SystemLog.InfoFormat("CRMDocument tablosuna document kaydı güncellendi doumentId:'{0}' ", document.DocumentId);
                return tmp;
            }
            catch (Exception)
            {
                SystemLog.InfoFormat("CRMDocument tablosuna document kaydı güncellenemedi doumentId:'{0}' ", document.DocumentId);
            }
            return 0;
        }
        /// <summary>
        /// Takes the bare id, unlike DeleteCRMRecord, which takes the whole record. Returns 0 after
        /// a caught exception.
        /// </summary>
        public int DeleteCRMDocument(int documentId)
        {
            try
            {
                int tmp = Databases.System.ExecuteNonQuery("CRMDocument_Delete", CommandType.StoredProcedure, new SqlParameter("@DocumentId", documentId));
                SystemLog.InfoFormat("CRMDocument tablosunda document kaydı silindi. DocumentId:'{0}' ", documentId);
                return tmp;
            }
            catch (Exception)
            {
                SystemLog.InfoFormat("CRMDocument tablosunda document kaydı silinemedi!! DocumentId:'{0}' ", documentId);
            }
            return 0;
        }
        /// <summary>
        /// As in ReadCRMRecord, a missing row yields a document with DocumentId 0 and with a null
        /// name and path, not empty strings.
        /// </summary>
        public CRMDocument ReadCRMDocument(int documentId)
        {
            CRMDocument _document = new CRMDocument();
            try
            {
                Databases.System.ExecuteReader("CRMDocument_Read", CommandType.StoredProcedure, CommandBehavior.Default, new SqlParameter[] { new SqlParameter("@DocumentId", documentId) }, _reader =>
                {
                    if (_reader.Read())
                    {
                        _document.DocumentId = ((_reader["DocumentId"] == DBNull.Value) ? 0 : (int)_reader["DocumentId"]);
                        _document.RecordId = ((_reader["RecordId"] == DBNull.Value) ? 0 : (int)_reader["RecordId"]);
                        // Uses the same byte-to-text-to-enum conversion as RelationType. A NULL
                        // column maps to CRMDocumentType.Other.
                        _document.DocumentType = ((_reader["DocumentType"] == DBNull.Value) ? CRMDocumentType.Other : (CRMDocumentType)Enum.Parse(typeof(CRMDocumentType), ((byte)_reader["DocumentType"]).ToString()));
                        _document.DocumentName = ((_reader["DocumentName"] == DBNull.Value) ? "" : (string)_reader["DocumentName"]);
                        _document.DocumentPath = ((_reader["DocumentPath"] == DBNull.Value) ? "" : (string)_reader["DocumentPath"]);
                    }
                });

            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMDocument tablosundan Document kaydı okunamadı. DocumentId:'" + documentId.ToString() + "' ", ex);
            }
            return _document;
        }
        /// <summary>
        /// Maps only the document columns for each row, with no extra lookups. A failure part way
        /// through returns the documents mapped so far.
        /// </summary>
        public List<CRMDocument> GetListCRMDocument_ByRecordId(int recordId)
        {
            List<CRMDocument> _documentList = new List<CRMDocument>();
            try
            {
                Databases.System.ExecuteReader("CRMDocument_GetList_ByRecordId", CommandType.StoredProcedure, CommandBehavior.Default, new SqlParameter[] { new SqlParameter("@RecordId", recordId) }, _reader =>
                {
                    while (_reader.Read())
                    {
                        CRMDocument _document = new CRMDocument();
                        _document.DocumentId = ((_reader["DocumentId"] == DBNull.Value) ? 0 : (int)_reader["DocumentId"]);
                        _document.RecordId = ((_reader["RecordId"] == DBNull.Value) ? 0 : (int)_reader["RecordId"]);
                        _document.DocumentType = ((_reader["DocumentType"] == DBNull.Value) ? CRMDocumentType.Other : (CRMDocumentType)Enum.Parse(typeof(CRMDocumentType), ((byte)_reader["DocumentType"]).ToString()));
                        _document.DocumentName = ((_reader["DocumentName"] == DBNull.Value) ? "" : (string)_reader["DocumentName"]);
                        _document.DocumentPath = ((_reader["DocumentPath"] == DBNull.Value) ? "" : (string)_reader["DocumentPath"]);
                        _documentList.Add(_document);
                    }
                });

            }
            catch (Exception ex)
            {
                SystemLog.Warn("CRMDocument tablosundan Document kaydı okunamadı. RecordId:'" + recordId.ToString() + "' ", ex);
            }
            return _documentList;
        }
        #endregion
    }
}
