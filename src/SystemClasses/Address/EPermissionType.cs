/*
 * Channels a permission covers, numbered 0 to 11; EMAIL = 6 shares its value with
 * EPermissionSource.EMAIL.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum EPermissionType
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
