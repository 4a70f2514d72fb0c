namespace Dorviro.Mobile.Core.Models
{
    /// <summary>
    /// Settings the platform reads at start.
    /// </summary>
    public class Configuration
    {
        public string ServiceUrl { get; set; }
    }
}
