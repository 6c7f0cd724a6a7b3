using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Pritebex.Toolkit
{
    public static class PhysicalAddressFormatter
    {
        /// <summary>
        /// Upper-case hex bytes joined by dashes ("AA-BB-CC-DD-EE-FF"), the form PhysicalAddress.Parse
        /// reads back.
        /// </summary>
        public static string ToFriendlyString(this PhysicalAddress address)
        {
            return string.Join("-", address.GetAddressBytes().Select(b => b.ToString("X2")).ToArray());
        }
    }
}
