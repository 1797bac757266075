using System.Collections.Generic;
using System.Linq;

namespace Quabenor.Outlook.AddIn.Authentication
{
    public static class EntitlementExtensions
    {
        /// <summary>
        /// True when the list holds an entitlement with exactly this code.
        /// </summary>
        public static bool HasEntitlement(this IEnumerable<CitadelEntitlement> list, string code)
        {
            return list.Any(e => e.Code == code);
        }
    }
}
