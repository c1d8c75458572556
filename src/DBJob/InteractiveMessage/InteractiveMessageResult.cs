/*
 * Declares an empty serializable class that holds no data and has only a parameterless
 * constructor.
 */
using System;
using System.Xml.Serialization;
using SMSCenter.Gateway.Messages;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.DBJob.InteractiveMessage
{
    [Serializable]
    public class InteractiveMessageResult
    {
        public InteractiveMessageResult()
        {
        }
    }
}
