/*
 * Pairs one InsertLogParameters and one InsertMessageParameters in a single object.
 */
namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class ManageLogThreadParameters
    {
        public InsertLogParameters        insertLogParameters;
        public InsertMessageParameters    insertMessageParametes;
    }
}
