/*
 * Settings: SOCKS proxy options, local host port, and a window-maximize flag (default false).
 */
namespace AlveTo.Connector.Models
{
    public class Settings
    {
        public SocksOptions SocksOptions { get; set; }
        public ushort HostPort { get; set; }
        public bool MaximizeWindowAfterStart { get; set; } = false;
    }
}
