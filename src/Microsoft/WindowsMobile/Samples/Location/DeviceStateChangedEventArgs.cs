namespace Microsoft.WindowsMobile.Samples.Location
{
    /// <summary>
    /// Carries a change of the GPS device's state.
    /// </summary>
    public class DeviceStateChangedEventArgs : System.EventArgs
    {
    }
}
