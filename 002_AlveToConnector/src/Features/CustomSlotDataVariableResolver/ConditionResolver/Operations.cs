namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver.ConditionResolver
{
    /// <summary>
    /// Stored as one byte numbered from 0 in declaration order. Reordering or inserting values
    /// changes the meaning of stored conditions. An unresolved variable makes every operation false
    /// except NotEqual and NotEqualIgnoreCase, which are true. The numeric ones try whole numbers,
    /// then invariant-culture decimals.
    /// </summary>
    public enum Operations : byte
    {
        /// <summary>
        /// '==' operator
        /// </summary>
        Equal,

        /// <summary>
        /// String.Equals(match, comparison)
        /// </summary>
        EqualIgnoreCase,

        /// <summary>
        /// '!=' operator
        /// </summary>
        NotEqual,

        /// <summary>
        /// !String.Equals(match, comparison)
        /// </summary>
        NotEqualIgnoreCase,

        /// <summary>
        /// String.Contains(value)
        /// </summary>
        Contains,

        /// <summary>
        /// String.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0
        /// </summary>
        ContainsIgnoreCase,

        /// <summary>
        /// Only for numbers
        /// </summary>
        LessThan,

        /// <summary>
        /// Only for numbers
        /// </summary>
        LessEqual,

        /// <summary>
        /// Only for numbers
        /// </summary>
        GreaterThan,

        /// <summary>
        /// Only for numbers
        /// </summary>
        GreaterEqual,

        /// <summary>
        /// if (VariableNum & ComparisonNum) == ComparisonNum
        /// </summary>
        BitAndAll,

        /// <summary>
        /// if (VariableNum & ComparisonNum) != 0
        /// </summary>
        BitAndAny
    }
}
