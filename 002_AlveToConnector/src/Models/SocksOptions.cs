namespace AlveTo.Connector.Models
{
    /// <summary>
    /// SOCKS proxy endpoint, with a switch that also sends HTTP requests through it.
    /// </summary>
    public class SocksOptions
    {
        public string SocksHost { get; set; }
        public ushort SocksPort { get; set; }
        public bool HttpRequestsViaSocks { get; set; }
    }
}
