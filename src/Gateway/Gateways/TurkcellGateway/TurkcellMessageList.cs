/*
 * Groups TurkcellMessage objects into six string-keyed dictionaries, one per message kind, each
 * with its own pair of single and concat counters. The constructor creates every dictionary empty.
 * The counters are plain public fields starting at zero, and nothing here keeps them in step with
 * the dictionary contents, so whoever fills the dictionaries must update them.
 */
using System.Collections.Generic;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellMessageList
    {
        /// <summary>
        /// Each key maps to a list of messages, so several messages can share one key; adding the
        /// same key twice with Add throws, so a list should be looked up first.
        /// </summary>
        public Dictionary<string, List<TurkcellMessage>> SmsMessageDictionary;
        public Dictionary<string, List<TurkcellMessage>> MmsMessageDictionary;
        public Dictionary<string, List<TurkcellMessage>> WappushMessageDictionary;
        public Dictionary<string, List<TurkcellMessage>> TcMessageDictionary;
        public Dictionary<string, List<TurkcellMessage>> MobilInfoMessageDictionary;
        public Dictionary<string, List<TurkcellMessage>> VergiNoMessageDictionary;

        /// <summary>
        /// Int fields default to zero; this class never changes them.
        /// </summary>
        public int SmsSingleCount;
        public int SmsConcatCount;

        public int MMSSingleCount;
        public int MMSConcatCount;

        public int WappushSingleCount;
        public int WappushConcatCount;

        public int TcSingleCount;
        public int TcConcatCount;


        public int MobilInfoSingleCount;
        public int MobilInfoConcatCount;

        public int VergiNoSingleCount;
        public int VergiNoConcatCount;

        /// <summary>
        /// Only the dictionaries need creating; the counters keep their zero defaults.
        /// </summary>
        public TurkcellMessageList()
        {
            SmsMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
            MmsMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
            WappushMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
            TcMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
            MobilInfoMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
            VergiNoMessageDictionary = new Dictionary<string, List<TurkcellMessage>>();
        }
    }
}
