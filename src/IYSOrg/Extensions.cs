using System;
using System.Collections.Generic;
using System.Linq;

namespace SMSCenter.IYSOrg
{
    public static class Extensions
    {

        /// <summary>
        /// Splits an array in a size of smaller arrays.
        /// Example: 
        /// foreach(IEnumerable&lt;int&gt; part in new int[] { 1, 30, 55, 10 }.Split(4))
        /// {
        ///     foreach(int i in part) ...
        /// }
        /// 
        /// </summary>
        /// <typeparam name="T">Collection type.</typeparam>
        /// <param name="array">The collection to be splited.</param>
        /// <param name="size">Portion size.</param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<T>> Split<T>(this T[] array, int size)
        {
            // Float division rounds the part count up: 10 items with size 4 give 2.5, so i runs 0,
            // 1, 2 and gives parts of 4, 4 and 2. A size of 0 or less never ends the loop.
            for (var i = 0; i < (float)array.Length / size; i++)
            {
                // Each part is a lazy Skip/Take over the array and is evaluated only when
                // enumerated.
                yield return array.Skip(i * size).Take(size);
            }
        }
    }
}
