// Stands in for the VMProtect protector's hardware id calls (VMProtect): ids derived from this machine's name, processor, system volume and network card.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace ZvitInterface
{
    public static class VMProtect
    {
        public static bool GetHWID(out string hwid, out string cpuId, out string volumeId, out string netId)
        {
            DriveInfo system = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
            NetworkInterface card = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0);

            cpuId = Hash(Environment.ProcessorCount + " " + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
            volumeId = Hash(system.Name + " " + system.DriveFormat + " " + system.TotalSize);
            netId = Hash(card == null ? string.Empty : card.GetPhysicalAddress().ToString());
            hwid = Hash(Environment.MachineName + cpuId + volumeId + netId);
            return true;
        }

        public static string GetOsName()
        {
            return Environment.OSVersion.VersionString;
        }

        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)), 0, 8).Replace("-", string.Empty);
            }
        }
    }
}
