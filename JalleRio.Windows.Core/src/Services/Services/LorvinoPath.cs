using System;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// The backend paths of one presentation.
    /// </summary>
    internal static class LorvinoPath
    {
        public static string Escape(Identifier id)
        {
            return Uri.EscapeDataString(id?.Value ?? string.Empty);
        }

        /// <summary>
        /// api/lorvinos/{oid}/{part}.
        /// </summary>
        public static string Of(Oid oid, string part)
        {
            return "api/lorvinos/" + Escape(oid) + "/" + part;
        }
    }
}
