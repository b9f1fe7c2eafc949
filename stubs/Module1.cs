// Platzhalter (stand-in) für die native Datenträgerschicht von Module1, unter Windows
// nativer Code und Win32: arbeitet auf den Platzhalter-Laufwerken (Drives.cs).
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
namespace BootStick
{
    public static partial class Module1
    {
        /// <summary>
        /// Gibt dem Laufwerk <paramref name="deviceId" /> einen neuen, leeren Datenträger
        /// mit dem Buchstaben <paramref name="letter" />.
        /// </summary>
        /// <returns>0, sonst ein Windows-Fehlercode.</returns>
        public static unsafe uint CreatePartitionAndFormatFAT32(sbyte* deviceId, sbyte letter)
        {
            uint result = WipeMBR(deviceId);
            if(result == 0)
            {
                Directory.CreateDirectory(StandInDrives.volume((char)letter));
            }
            return result;
        }
        /// <summary>
        /// Nimmt dem Laufwerk <paramref name="deviceId" /> seinen Datenträger.
        /// </summary>
        /// <returns>0, sonst ein Windows-Fehlercode (2: Laufwerk nicht gefunden).</returns>
        public static unsafe uint WipeMBR(sbyte* deviceId)
        {
            string[] drive = StandInDrives.find(new String(deviceId));
            if(drive == null)
            {
                return 2;
            }
            string volume = StandInDrives.volume(drive[4][0]);
            if(Directory.Exists(volume))
            {
                Directory.Delete(volume, true);
            }
            return 0;
        }
        /// <summary>
        /// Gibt die Meldung zum Windows-Fehlercode <paramref name="code" /> zurück;
        /// mit <see cref="LocalFree" /> freigeben.
        /// </summary>
        public static unsafe sbyte* sTranslateLastError(uint code)
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(new Win32Exception((int)code).Message).ToPointer();
        }
        /// <summary>
        /// Gibt den Speicher <paramref name="memory" /> frei.
        /// </summary>
        public static unsafe void LocalFree(sbyte* memory)
        {
            Marshal.FreeHGlobal(new IntPtr(memory));
        }
    }
}
