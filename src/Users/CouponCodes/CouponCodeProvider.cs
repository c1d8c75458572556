/*
 * Exposes CouponCode.GetNotUsed through a MarshalByRefObject, so callers in another application
 * domain reach it through a proxy.
 */
using System;

namespace SMSCenter.Users.CouponCodes
{
    [Serializable]
    public class CouponCodeProvider : MarshalByRefObject
    {     

        public CouponCode CouponCode_GetNotUsed(int userId, string fixedMobilePhone)
        {
            return CouponCode.GetNotUsed(userId, fixedMobilePhone);
        }
    }
}
