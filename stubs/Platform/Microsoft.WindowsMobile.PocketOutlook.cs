// Stand-in for the Windows Mobile SDK's Pocket Outlook contacts: the phone's contact store, read
// from the file contacts.txt beside the program (UTF-8). One contact per line, the fields split by
// ';' in this order, trailing fields may be left out:
//   FirstName;LastName;Business;Mobile;Home;Company;Business2;Home2
// where the last six are the telephone numbers of those kinds. Blank lines are skipped. No file
// means no contacts.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Contact
    {
        private string[] fields;

        internal Contact(string[] fields)
        {
            this.fields = fields;
        }

        private string valueAt(int i)
        {
            return i < fields.Length ? fields[i].Trim() : "";
        }

        public string FirstName { get { return valueAt(0); } }
        public string LastName { get { return valueAt(1); } }
        public string BusinessTelephoneNumber { get { return valueAt(2); } }
        public string MobileTelephoneNumber { get { return valueAt(3); } }
        public string HomeTelephoneNumber { get { return valueAt(4); } }
        public string CompanyTelephoneNumber { get { return valueAt(5); } }
        public string Business2TelephoneNumber { get { return valueAt(6); } }
        public string Home2TelephoneNumber { get { return valueAt(7); } }
    }

    public class ContactCollection
    {
        private ArrayList items;

        internal ContactCollection(ArrayList items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Contact this[int index]
        {
            get { return (Contact)items[index]; }
        }
    }

    public class ContactFolder
    {
        private ContactCollection items;

        internal ContactFolder(ContactCollection items)
        {
            this.items = items;
        }

        public ContactCollection Items
        {
            get { return items; }
        }
    }

    public class OutlookSession : IDisposable
    {
        private ContactFolder contacts;

        public OutlookSession()
        {
            ArrayList items = new ArrayList();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "contacts.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    if (line.Trim().Length > 0)
                        items.Add(new Contact(line.Split(';')));
                }
            }
            contacts = new ContactFolder(new ContactCollection(items));
        }

        public ContactFolder Contacts
        {
            get { return contacts; }
        }

        public void Dispose()
        {
        }
    }
}
