/*
 * Lists the USB disks that carry a lettered volume by walking WMI from each USB disk drive to its
 * partitions and then to their logical disks. build refills the list, and by_letter looks entries
 * up in it.
 */
using System;
using System.Collections.Generic;
using System.Management;
namespace BootStick
{
    public class UsbList : IDisposable
    {
        public List<UsbDisk> disks;
        public UsbList()
        {
            this.disks = new List<UsbDisk>();
        }
        private void Destruct()
        {
        }
        /// <summary>
        /// Füllt <see cref="disks" /> neu mit den USB-Laufwerken, die einen
        /// Datenträger mit Laufwerksbuchstaben tragen.
        /// </summary>
        public void build()
        {
            // Clearing first makes each build a fresh snapshot instead of appending duplicates.
            disks.Clear();
            ManagementObjectSearcher drives = new ManagementObjectSearcher(
                "SELECT * FROM Win32_DiskDrive WHERE InterfaceType = 'USB'");
            foreach(ManagementObject drive in drives.Get())
            {
                foreach(ManagementObject partition in drive.GetRelated("Win32_DiskPartition"))
                {
                    foreach(ManagementObject logical in partition.GetRelated("Win32_LogicalDisk"))
                    {
                        // One entry is added per logical disk, so a stick with two lettered
                        // partitions appears twice. The letter comes from the first character of
                        // Name, so "F:" gives 'F'.
                        disks.Add(new UsbDisk((string)drive["DeviceID"], (string)drive["Model"],
                                              (UInt64)drive["Size"], (string)drive["PNPDeviceID"],
                                              (sbyte)((string)logical["Name"])[0]));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first disk with that letter, or null when none matches.
        /// </summary>
        public UsbDisk by_letter(sbyte letter)
        {
            foreach(UsbDisk disk in disks)
            {
                if(disk.letter == letter)
                {
                    return disk;
                }
            }
            return null;
        }
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                Destruct();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
