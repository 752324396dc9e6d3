namespace AlveTo.Connector.Services.Interfaces
{

    /// <summary>
    /// Parse must accept the bytes Assembly produces so that stored state round-trips.
    /// </summary>
    public interface IBinaryStructure
    {
        byte[] Assembly();

        void Parse(byte[] data);
    }
}
