namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Produces game data bytes from the mDNS LAN data.
    /// Turns an MdnsLanData into bytes. GameDataParser fills an existing instance from bytes
    /// instead of creating one.
    /// </summary>
    public delegate byte[] GameDataBuilder(MdnsLanData data);
}
