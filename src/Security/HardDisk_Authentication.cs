using System;
using System.Collections;
using System.Management;
using System.Web;

namespace Security
{
    /// <summary>
    /// It is the another level software validation method , 
    /// which will collect user domain name , system directory or hard disk details which are get encripted 
    /// and then encripted key is validated.
    /// </summary>
    public static class HardDisk_Authentication
    {
        /// <summary>
        /// GetSystemAuthentication Function, collect user domain name and system directory which are get encripted 
        /// </summary>
        /// <returns></returns>
        public static string GetSystemAuthentication()
        {
            // Depends only on domain name and system directory. The same machine gives the same
            // string, but joining another domain changes it.
            string HarddiskSerialNo = Environment.UserDomainName + "-" + Environment.SystemDirectory;
            HarddiskSerialNo = Encryption.Encode(HarddiskSerialNo);
            return HarddiskSerialNo;
        }
        /// <summary>
        /// GetHardDiskAuthentication Function, collect Hard Disk model Name,Type and "SerialNo"
        /// </summary>
        /// <returns></returns>
        public static string GetHardDiskAuthentication()
        {
            string HarddiskSerialNo = "";
            ArrayList hdCollection = new ArrayList();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

            // Each drive overwrites HarddiskSerialNo, so with several disks only the last one WMI
            // lists counts. A drive with no SerialNumber, Model or InterfaceType throws on
            // ToString.
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                HardDrive hd = new HardDrive();
                hd.Model = wmi_HD["Model"].ToString();
                hd.Type = wmi_HD["InterfaceType"].ToString();
                hd.SerialNo = wmi_HD["SerialNumber"].ToString();

                hdCollection.Add(hd);
                HarddiskSerialNo = hd.Model + hd.SerialNo + hd.Type;
            }
            HarddiskSerialNo = Encryption.Encode(HarddiskSerialNo);
            return HarddiskSerialNo;
        }
    }
}
