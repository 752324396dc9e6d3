namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Chat flag of W3GS 0x28; Break (0x20) is the in-game message, which carries four extra flag
    /// bytes.
    /// </summary>
    public enum W3gsMessageFlag : byte
    {
        Break = 0x20,
    }
}
