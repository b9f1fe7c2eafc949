/*
 * Represents one USB disk with a drive letter and runs native partition, format and MBR-wipe
 * routines on it. The constructor keeps ANSI copies of the device and PnP IDs in unmanaged memory
 * for those native calls. refresh re-reads the descriptive fields from WMI after the disk changes.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
namespace BootStick
{
    public partial class UsbDisk : IDisposable
    {
        /// <summary>
        /// Geräte-ID (Beispiel: "\\.\PHYSICALDRIVE1")
        /// </summary>
        public string deviceID;
        /// <summary>
        /// Modell (Beispiel: "Sandisk Cruzer")
        /// </summary>
        public string model;
        /// <summary>
        /// PnP-ID
        /// </summary>
        public string pnpID;
        /// <summary>
        /// Buchstabe auf dem fertigen Stick.
        /// </summary>
        public sbyte letter;
        /// <summary>
        /// Größe in Byte
        /// </summary>
        public UInt64 size;
        /// <summary>
        /// Pfad (Beispiel: F:\)
        /// </summary>
        public string path;
        private IntPtr pDeviceId;
        private IntPtr pPnpId;
        private unsafe sbyte* cDeviceId;
        private unsafe sbyte* cPnpId;
        public unsafe UsbDisk(string deviceID, string model, UInt64 size, string pnpID, sbyte letter)
        {
            this.deviceID = deviceID;
            this.model = model;
            this.size = size;
            this.pnpID = pnpID;
            this.letter = letter;
            // The ANSI copies stay allocated for the object's lifetime, because format and wipe
            // pass cDeviceId to native code.
            this.pDeviceId = Marshal.StringToHGlobalAnsi(deviceID);
            this.cDeviceId = (sbyte*)this.pDeviceId.ToPointer();
            this.pPnpId = Marshal.StringToHGlobalAnsi(pnpID);
            this.cPnpId = (sbyte*)this.pPnpId.ToPointer();
            // The letter is the ASCII code of the drive letter: 69 gives "E:\".
            this.path = string.Format("{0}:\\", (char)letter);
        }
        private void Destruct()
        {
            // Releases the two unmanaged ID copies made in the constructor.
            Marshal.FreeHGlobal(pDeviceId);
            Marshal.FreeHGlobal(pPnpId);
        }
        private void NDestruct()
        {
            GC.ReRegisterForFinalize(this);
        }
        public unsafe void format()
        {
            // A non-zero result is an error code. Its text is fetched, freed with LocalFree after
            // being copied into a managed string, and thrown along with the path and the code.
            uint result = Module1.CreatePartitionAndFormatFAT32(cDeviceId, letter);
            if(result != 0)
            {
                sbyte* cErr = Module1.sTranslateLastError(result);
                string err = new String(cErr);
                Module1.LocalFree(cErr);
                throw new Exception(Res.format("USB_ERR_FORMAT", path, result, err));
            }
        }
        public unsafe void wipe()
        {
            uint result = Module1.WipeMBR(cDeviceId);
            if(result != 0)
            {
                sbyte* cErr = Module1.sTranslateLastError(result);
                string err = new String(cErr);
                Module1.LocalFree(cErr);
                throw new Exception(Res.format("USB_ERR_WIPE", path, result, err));
            }
        }
        /// <summary>
        /// Liest Modell, Größe und PnP-ID des Laufwerks neu aus WMI.
        /// </summary>
        public void refresh()
        {
            ManagementObjectSearcher drives = new ManagementObjectSearcher(String.Format(
                "SELECT * FROM Win32_DiskDrive WHERE DeviceID = '{0}'", deviceID.Replace("\\", "\\\\")));
            foreach(ManagementObject drive in drives.Get())
            {
                model = (string)drive["Model"];
                size = (UInt64)drive["Size"];
                pnpID = (string)drive["PNPDeviceID"];
            }
        }
        public override string ToString()
        {
            // Shifting by 20 gives whole mebibytes: 8004829184 bytes shows as 7634.
            return Res.format("USB_REPR", path, model, size >> 20);
        }
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                NDestruct();
            }
            else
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
