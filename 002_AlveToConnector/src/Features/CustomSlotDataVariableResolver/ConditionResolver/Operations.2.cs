namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// Byte codes for comparison kinds; the values are stored in binary form and must not change.
    /// </summary>
    public enum Operations : byte
    {
        Equal = 0x00,
        EqualIgnoreCase = 0x01,
        NotEqual = 0x02,
        NotEqualIgnoreCase = 0x03,
        Contains = 0x04,
        ContainsIgnoreCase = 0x05,
        
        LessThan = 0x06,
        LessEqual = 0x07,
        GreaterThan = 0x08,
        GreaterEqual = 0x09,
        
        BitAndAll = 0x0A,
        BitAndAny = 0x0B,
    }
}
