namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// Stored as one byte numbered from 0 in declaration order. Reordering or inserting values
    /// changes the meaning of stored conditions. An unresolved variable makes every operation false
    /// except NotEqual and NotEqualIgnoreCase, which are true. The numeric ones try whole numbers,
    /// then invariant-culture decimals.
    /// Byte codes for comparison kinds; the values are stored in binary form and must not change.
    /// </summary>
    public enum Operations : byte
    {
        /// <summary>
        /// '==' operator
        /// </summary>
        Equal = 0x00,

        /// <summary>
        /// String.Equals(match, comparison)
        /// </summary>
        EqualIgnoreCase = 0x01,

        /// <summary>
        /// '!=' operator
        /// </summary>
        NotEqual = 0x02,

        /// <summary>
        /// !String.Equals(match, comparison)
        /// </summary>
        NotEqualIgnoreCase = 0x03,

        /// <summary>
        /// String.Contains(value)
        /// </summary>
        Contains = 0x04,

        /// <summary>
        /// String.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0
        /// </summary>
        ContainsIgnoreCase = 0x05,

        /// <summary>
        /// Only for numbers
        /// </summary>
        LessThan = 0x06,

        /// <summary>
        /// Only for numbers
        /// </summary>
        LessEqual = 0x07,

        /// <summary>
        /// Only for numbers
        /// </summary>
        GreaterThan = 0x08,

        /// <summary>
        /// Only for numbers
        /// </summary>
        GreaterEqual = 0x09,

        /// <summary>
        /// if (VariableNum & ComparisonNum) == ComparisonNum
        /// </summary>
        BitAndAll = 0x0A,

        /// <summary>
        /// if (VariableNum & ComparisonNum) != 0
        /// </summary>
        BitAndAny = 0x0B,
    }
}
