/*
 * Returns every value of enum T except the given ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleRio.Windows.Common.Utils
{
    public static class EnumHelpers
    {
        public static IEnumerable<T> GetAllValuesExcept<T>(params T[] excluded) where T : struct, Enum
        {
            // Except also drops repeated values, and ToArray runs the query right away.
            return Enum.GetValues(typeof(T)).Cast<T>().Except(excluded).ToArray();
        }
    }
}
