/*
 * Status codes for bulk-mail recipients; 107, 109, 118, 119 and 128 reuse the numbers of the
 * same-named RecipientStatus members.
 */
namespace SMSCenter.BulkMailGateway.Gateways
{
	public enum EmailRecipientStatus : int
	{
		Wait = 100,
		Sending = 101,
		DuplicateAddressInAMessage = 107,
		AddressIsInBlacklist = 109,

        AddressIsNotPermittedForKVKK = 118,
        AddressPermissionIncompatibleForKVKK = 119,

        IysCommercialTrader = 128,

        OnlyMailPermitted = 129,
        MailNotPermitted = 130,

        
	}
}
