// Stand-in for UnityEngine.SystemInfo (Unity engine): this machine's own device values.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string uniqueIdentifier;
        private static string model;

        /// <summary>
        /// SHA-1 hex of the machine id (/etc/machine-id, else the machine name): stable on this
        /// machine, different on another. BAT_DEVICE_ID, when set, stands for another device's id.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var other = Environment.GetEnvironmentVariable("BAT_DEVICE_ID");
                if (!string.IsNullOrEmpty(other))
                    return other;
                if (uniqueIdentifier == null)
                {
                    string source = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(source));
                    uniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return uniqueIdentifier;
            }
        }

        /// <summary>The board's product name when the firmware reports one, else the machine name.</summary>
        public static string deviceModel
        {
            get
            {
                if (model == null)
                    model = ReadFirstLine("/sys/class/dmi/id/product_name") ?? Environment.MachineName;
                return model;
            }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return null;
                string line = File.ReadAllText(path).Trim();
                return line.Length == 0 ? null : line;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
