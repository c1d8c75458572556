namespace SMSCenter.SystemClasses.Management.Consoles
{
    /// <summary>
    /// Statuses the bulk mail provider writes to its recipients.
    /// </summary>
    public static class BulkMailRecipientStatus
    {
        public enum Status
        {
            /// <summary>
            /// Taken by a sending task: the value of EmailRecipientStatus.Sending.
            /// </summary>
            PROGRESSING = 101
        }
    }
}
