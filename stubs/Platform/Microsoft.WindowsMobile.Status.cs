// Stand-in for the Windows Mobile SDK's SystemState: a phone with no owner number stored, which
// the SDK gives as an empty string.
namespace Microsoft.WindowsMobile.Status
{
    public class SystemState
    {
        public static string OwnerPhoneNumber
        {
            get { return ""; }
        }
    }
}
