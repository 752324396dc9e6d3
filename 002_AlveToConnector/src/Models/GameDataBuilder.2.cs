namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Produces game data bytes from the mDNS LAN data.
    /// </summary>
    public delegate byte[] GameDataBuilder(MdnsLanData data);
}
