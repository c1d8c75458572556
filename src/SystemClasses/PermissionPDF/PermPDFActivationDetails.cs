/*
 * Property bag for a user's permission PDF activation, pairing agent, phone, date and description
 * with the PDF's file path, URL path and name.
 */
using System;
using System.Data.SqlClient;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.SystemClasses.PermissionPDF
{
    [Serializable()]
    public class PermPDFActivationDetails
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int AgentId { get; set; }
        public DateTime ProcessDate { get; set; }
        public string MobilePhone { get; set; }
        public string Description { get; set; }
        public string PDFPath { get; set; }
        public string PDFUrlPath { get; set; }
        public string PDFName { get; set; }
    }
}
