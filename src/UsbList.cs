using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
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
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
