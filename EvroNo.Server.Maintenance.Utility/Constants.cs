namespace EvroNo.Server.Maintenance.Utility
{
    /// <summary>
    /// Defines a set of application-level constant values
    /// </summary>
    public class Constants
    {
    }
}
