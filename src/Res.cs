/*
 * Holds the application's localized strings in a static dictionary. The dictionary is filled from
 * XML manifest resources chosen by the current UI culture. init must run before get, format or set
 * are used, because it creates the dictionary and loads both the main string file and the
 * documentation file into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// Ressourcenmanagement
/// </summary>
namespace BootStick
{
    public static partial class Res
    {
        private static Dictionary<string, string> strings;
        public static void init()
        {
            Stream str = null;
            string lang = null;
            try
            {
                strings = new Dictionary<string, string>();
                lang = CultureInfo.CurrentUICulture.IetfLanguageTag;
                // Tries a culture-specific resource first, for example "glob.de-DE.xml", and falls
                // back to "glob.xml" when none is embedded.
                str = typeof(Res).Assembly.GetManifestResourceStream("glob." + lang + ".xml");
                if(str == null)
                {
                    str = typeof(Res).Assembly.GetManifestResourceStream("glob.xml");
                }
                // Both files feed the same dictionary, so a key that appears in both makes load's
                // Add throw, and init reports a generic load error.
                load(str);
                str = typeof(Res).Assembly.GetManifestResourceStream("glob.doc." + lang + ".xml");
                if (str == null)
                {
                    str = typeof(Res).Assembly.GetManifestResourceStream("glob.doc.xml");
                }
                load(str);
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading language files.", ex);
            }
        }
        public static void load(Stream str)
        {
            XmlDocument doc = new XmlDocument();
            // Disables external resource resolution, so DTDs or entities referenced by the file
            // are not fetched.
            doc.XmlResolver = null;
            doc.Load(str);
            // Each element directly under the first node becomes an entry: its name attribute is
            // the key and its inner text is the value. Comments and whitespace nodes are skipped.
            foreach(XmlNode child in doc.FirstChild.ChildNodes)
            {
                if(child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                strings.Add(child.Attributes["name"].Value, child.InnerText);
            }
        }
        public static void set(string id, string val)
        {
            // Unlike load, this adds or overwrites without throwing on existing keys.
            strings[id] = val;
        }
        public static string get(string id)
        {
            try
            {
                // A missing key throws, and that exception is wrapped in the localized
                // RES_ERR_LANG message naming the key.
                return strings[id];
            }
            catch(Exception ex)
            {
                throw new Exception(Res.format("RES_ERR_LANG", id), ex);
            }
        }
        /// <summary>
        /// Gibt den Text <paramref name="id" /> mit eingesetzten <paramref name="args" /> zurück.
        /// </summary>
        public static string format(string id, params object[] args)
        {
            return String.Format(get(id), args);
        }
    }
}
