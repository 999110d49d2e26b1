// Stand-in for OpenNETCF's Phone: the dialer. This machine has no phone line, so it names the
// number it would call.
using System;

namespace OpenNETCF.Phone
{
    public class Phone
    {
        public static void MakeCall(string number, bool prompt)
        {
            Console.WriteLine("Phone: call " + number + (prompt ? " (after asking the user)" : ""));
        }
    }
}
