using System;
using System.Data;
using System.Data.SqlClient;

namespace CMFNET.TurkcellLibrary.VoiceMessage
{
    /// <summary>
    /// A Turkcell bulk voice (IVR) project as the voice-message job and VoiceMessageHelper use it
    /// (procedures TcellVoiceMessage_Read in db/60_dbjob.sql).
    /// </summary>
    [Serializable]
    public class ClsTcellVoiceMessage
    {
        public int ProjectId { get; set; }
        public int TurkcellId { get; set; }
        public string Name { get; set; }
        public int Method { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan StartHour { get; set; }
        public TimeSpan EndHour { get; set; }
        public string ForbiddenDays { get; set; }
        public int RetryCount { get; set; }
        public int RetryMinute { get; set; }
        public string ContentPath { get; set; }

        public void Read(int projectId)
        {
            ProjectId = projectId;
            MainSystem.Context.Databases.System.ExecuteReader("TcellVoiceMessage_Read", CommandType.StoredProcedure, CommandBehavior.Default,
                new[] { new SqlParameter("@ProjectId", projectId) }, r =>
                {
                    if (!r.Read()) return;
                    TurkcellId = r["TurkcellId"] as int? ?? 0;
                    Name = r["Name"] as string;
                    Method = r["Method"] as int? ?? 0;
                    StartDate = r["StartDate"] as DateTime? ?? DateTime.MinValue;
                    EndDate = r["EndDate"] as DateTime? ?? DateTime.MinValue;
                    StartHour = r["StartHour"] as TimeSpan? ?? TimeSpan.Zero;
                    EndHour = r["EndHour"] as TimeSpan? ?? TimeSpan.Zero;
                    ForbiddenDays = r["ForbiddenDays"] as string;
                    RetryCount = r["RetryCount"] as int? ?? 0;
                    RetryMinute = r["RetryMinute"] as int? ?? 0;
                    ContentPath = r["ContentPath"] as string;
                });
        }
    }

    /// <summary>A tone (audio step) of a voice project.</summary>
    [Serializable]
    public class ClsTcellVoiceMessageTone
    {
        public int ParentTurkcellToneId { get; set; }
        public int Tone { get; set; }
        public int FileMethod { get; set; }
        public string FileDescription { get; set; }
        public string ContentPath { get; set; }
    }

    /// <summary>A number handed to a voice project.</summary>
    [Serializable]
    public class ClsTcellVoiceMessageRecipient
    {
        public int ProjectId { get; set; }
        public string MSISDN { get; set; }

        public void Create()
        {
            MainSystem.Context.Databases.System.ExecuteNonQuery("TcellVoiceMessageRecipient_Create", CommandType.StoredProcedure,
                new SqlParameter("@ProjectId", ProjectId), new SqlParameter("@MSISDN", MSISDN));
        }
    }
}
