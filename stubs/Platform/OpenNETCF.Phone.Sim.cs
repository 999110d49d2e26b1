// Stand-in for OpenNETCF's Sim: the SIM card of a phone that has no own number stored on it, so
// OwnNumbers is empty.
namespace OpenNETCF.Phone.Sim
{
    public class PhoneAddress
    {
        public string Address { get; set; }
    }

    public class Sim
    {
        private PhoneAddress[] ownNumbers = new PhoneAddress[0];

        public PhoneAddress[] OwnNumbers
        {
            get { return ownNumbers; }
        }

        public void Close()
        {
        }
    }
}
