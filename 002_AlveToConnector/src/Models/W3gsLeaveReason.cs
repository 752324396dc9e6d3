namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Reason of a W3GS 0x21 leave request.
    /// </summary>
    public enum W3gsLeaveReason : uint
    {
        Lost = 0x07,
    }
}
