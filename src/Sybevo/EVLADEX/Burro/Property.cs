/*
 * Loads the XML file named after the executing assembly from that assembly's folder. Each direct
 * child of a root element named Configuration is kept as an entry, with its element name as key
 * and its inner text as value, both trimmed. Lookups by key return the stored text, and Dispose
 * empties the table.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
namespace Sybevo.EVLADEX.Burro
{
    /**
    * This class reads the XML configuration file that lies beside the
    * assembly and gives access to its values by key.
    **/
    class Property : IDisposable
    {
        private XmlDocument _xml;
        private Hashtable _table;

        private static Property property;

        public static Property getInstance()
        {
            if (property == null)
            {
                return new Property();
            }
            else
            {
                return property;
            }
        }

        public Property()
        {
            _table = new Hashtable();
            // Any failure is swallowed, such as a missing file, bad XML or a repeated element name
            // that Hashtable.Add rejects. The table then keeps whatever was added before the
            // failure.
            try
            {
                _xml = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities that the
                // file references.
                _xml.XmlResolver = null;
                string assemblyPath = Assembly.GetExecutingAssembly().Location;
                string assemblyName = Path.GetFileNameWithoutExtension(assemblyPath);

                string assemblyFolder = Path.GetDirectoryName(assemblyPath);
                _xml.Load(Path.Combine(assemblyFolder, assemblyName + ".xml"));
                XmlNode section = _xml.DocumentElement;
                // Only a root named exactly Configuration is read; any other root leaves the table
                // empty.
                if(section.Name.Equals("Configuration"))
                {
                    IEnumerator children = section.GetEnumerator();
                    while (children.MoveNext())
                    {
                        XmlNode cur = (XmlNode)children.Current;
                        string key = cur.Name;
                        string value = cur.InnerText;
                        _table.Add(key.Trim(), value.Trim());
                    }
                }
            }

            catch (Exception)
            {
            }
        }

        public string getValue(string key)
        {
            // Returns null for a key that was never read. Keys are matched case-sensitively
            // against the trimmed element names.
            return (string)_table[key];
        }

        /**
        * Clears the values read from the file.
        */
        public void Dispose()
        {
            _table.Clear();
        }
    }
}
