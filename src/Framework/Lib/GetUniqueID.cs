using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Bunifu.Framework.Lib
{
    internal static class GetUniqueID
    {
        /// <summary>
        /// The physical address of the first network adapter that has one, else the machine name.
        /// </summary>
        internal static string Value()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress().ToString())
                .FirstOrDefault(address => address.Length > 0) ?? Environment.MachineName;
        }

        internal static string GetOsName()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
