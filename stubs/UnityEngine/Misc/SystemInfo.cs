// Stand-in for UnityEngine's SystemInfo (the Unity engine can't be had here): this is the Windows player.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Windows;

        static string deviceId;

        /// <summary>A stable 40-hex-digit id for this machine (SHA-1 of its name and machine id);
        /// the setting INSPEC_DEVICE_ID overrides it, e.g. to play a second device.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("INSPEC_DEVICE_ID");
                if (!string.IsNullOrEmpty(set)) return set;
                if (deviceId == null)
                {
                    string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + machineId));
                    deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return deviceId;
            }
        }
    }
}
