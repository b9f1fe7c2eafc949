// Platzhalter (stand-in) für WMI (System.Management), das unter Mono nur
// NotImplementedException wirft: beantwortet Win32_DiskDrive, Win32_DiskPartition und
// Win32_LogicalDisk aus den Platzhalter-Laufwerken (Drives.cs).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using BootStick;
namespace System.Management
{
    /// <summary>
    /// Ein WMI-Objekt mit seinen Eigenschaften und dem Laufwerk, zu dem es gehört.
    /// </summary>
    public class ManagementObject
    {
        private string drive;
        private Dictionary<string, object> properties;
        private ManagementObject(string drive, Dictionary<string, object> properties)
        {
            this.drive = drive;
            this.properties = properties;
        }
        public object this[string name]
        {
            get
            {
                // An unknown property name throws KeyNotFoundException here, where
                // System.Management throws a ManagementException.
                return properties[name];
            }
        }
        /// <summary>
        /// Die Objekte der Klasse <paramref name="relatedClass" />, die zum selben Laufwerk gehören.
        /// </summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            // Related objects are all objects of that class on the same drive, with no association
            // class involved, unlike WMI, which follows associations.
            return new ManagementObjectCollection(of_class(relatedClass).FindAll(obj => obj.drive == drive));
        }
        /// <summary>
        /// Alle Objekte der Klasse <paramref name="name" />; Partition und logischer Datenträger
        /// gibt es nur, solange das Verzeichnis des Datenträgers besteht.
        /// </summary>
        internal static List<ManagementObject> of_class(string name)
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            List<string[]> drives = StandInDrives.read();
            for(int i = 0; i < drives.Count; i++)
            {
                string[] drive = drives[i];
                bool mounted = Directory.Exists(StandInDrives.volume(drive[4][0]));
                Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                if(String.Equals(name, "Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
                {
                    properties["DeviceID"] = drive[0];
                    properties["Model"] = drive[1];
                    properties["Size"] = UInt64.Parse(drive[2]);
                    properties["PNPDeviceID"] = drive[3];
                    // The interface type is fixed to USB for every drive, whereas WMI reports the
                    // real bus.
                    properties["InterfaceType"] = "USB";
                }
                else if(mounted && String.Equals(name, "Win32_DiskPartition", StringComparison.OrdinalIgnoreCase))
                {
                    properties["DeviceID"] = String.Format("Disk #{0}, Partition #0", i);
                }
                else if(mounted && String.Equals(name, "Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
                {
                    properties["DeviceID"] = properties["Name"] = drive[4] + ":";
                }
                else
                {
                    continue;
                }
                objects.Add(new ManagementObject(drive[0], properties));
            }
            return objects;
        }
    }
    /// <summary>
    /// Das Ergebnis einer Abfrage.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> objects;
        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }
        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }
    /// <summary>
    /// Eine WQL-Abfrage der Form "SELECT * FROM Klasse [WHERE Eigenschaft = 'Wert']".
    /// </summary>
    public class ManagementObjectSearcher
    {
        private string query;
        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }
        public ManagementObjectCollection Get()
        {
            // Only SELECT * with at most one equality WHERE is understood, and anything else
            // throws ArgumentException, where WMI accepts full WQL.
            Match match = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$",
                                      RegexOptions.IgnoreCase);
            if(!match.Success)
            {
                throw new ArgumentException("Invalid query: " + query);
            }
            List<ManagementObject> objects = ManagementObject.of_class(match.Groups[1].Value);
            if(match.Groups[2].Success)
            {
                string property = match.Groups[2].Value;
                string value = Regex.Replace(match.Groups[3].Value, @"\\(.)", "$1");
                objects = objects.FindAll(obj => String.Equals(Convert.ToString(obj[property]), value,
                                                               StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(objects);
        }
    }
}
