/*
 * A serializable data holder describing one document attached to a CRM record.
 */
using System;

namespace SMSCenter.Users.CRM
{
	[Serializable]
	public class CRMDocument
	{
		public int DocumentId { get; set; }
		public int RecordId { get; set; }
		public CRMDocumentType DocumentType { get; set; }
		public string DocumentName { get; set; }
		public string DocumentPath { get; set; }
		public CRMDocument() { }
	}
}
