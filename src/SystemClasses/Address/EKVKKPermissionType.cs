/*
 * Channels a KVKK permission covers, with the same names and values, 0 to 11, as EPermissionType.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum EKVKKPermissionType
    {
        NONE=0,
        SMS=1,
        MMS=2,
        IVR=3,
        POPUP=4,
        MOBILINFO=5,
        EMAIL=6,
        OPTOUT_LINK=7,
        OPTOUT_SHORTNUMBER=8,
        REGISTER_FORM=9,
        COMMERCIAL_RELATIONSHIP=10,
        WEB_PAGE=11
    }
}
