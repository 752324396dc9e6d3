namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    /// <summary>
    /// Byte-backed resolver kinds; Unknown is zero.
    /// </summary>
    public enum VariableResolversEnum : byte
    {
        Unknown, Web, Condition
    }
}
