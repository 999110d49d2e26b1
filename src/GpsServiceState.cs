/// <summary>
/// GPS service states as int codes, with Unknown set to minus one.
/// </summary>
public enum GpsServiceState : int
{
    Off = 0,
    On = 1,
    StartingUp = 2,
    ShuttingDown = 3,
    Unloading = 4,
    Uninitialized = 5,
    Unknown = -1,
}
