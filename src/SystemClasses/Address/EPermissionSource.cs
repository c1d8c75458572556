/*
 * Sources of a permission; 6, 8, 10 and 11 share their names and values with EPermissionType
 * members.
 */
namespace SMSCenter.SystemClasses.Address
{
    public enum EPermissionSource
    {
        NONE=0,
        EMAIL=6,
        OPTOUT_SHORTNUMBER=8,
        COMMERCIAL_RELATIONSHIP=10,
        WEB_PAGE=11,
        ARTISANS_AND_TRADERS=14,
        CALL_CENTER =16,
        PERMIT_REQUEST_FORM =17,
        FACE_TO_FACE = 18,
        MANUAL = 20,
        ATM =21,
        MOBILE_APP =22,
        SOCIAL_MEDIA=23,
        /// <summary>
        /// These two IYS sources have no counterpart in EKVKKPermissionSource.
        /// </summary>
        IYS_INDIVIDUAL=24,
        IYS_TRADER=25,
    }
}
