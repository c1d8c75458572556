/*
 * Where a job detail's recipients come from, numbered 1 to 7, with NullValue = 0 when no source is
 * set.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.DbJobEnums
{
	public enum EDbJobDetailRecipientType
	{
		NullValue = 0,
		RecipientFromInput = 1,
		RecipientFromList = 2,
		RecipientFromFile = 3,
		Mixed = 4,
		RecipientFromListRecipient = 5,
		RecipientFromInputCustomized = 6, //PhoneList for customized sms format
        LargeRecipient = 7
	}
}
