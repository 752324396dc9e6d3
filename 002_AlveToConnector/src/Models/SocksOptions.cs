namespace AlveTo.Connector.Models
{
    /// <summary>
    /// SOCKS proxy endpoint and credentials, with switches that send HTTP requests and the game
    /// server connection through it.
    /// </summary>
    public class SocksOptions
    {
        public string SocksHost { get; set; }
        public ushort SocksPort { get; set; }
        public bool HttpRequestsViaSocks { get; set; }
        public bool BotConnectViaSocks { get; set; }
        public string SocksUsername { get; set; }
        public string SocksPassword { get; set; }
    }
}
