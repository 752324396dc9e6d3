namespace AlveTo.Connector.Services.Interfaces
{
    public interface IBinaryStructure
    {
        /// <summary>
        /// Assembly and Parse must use the same layout so Parse can read back what Assembly wrote.
        /// </summary>
        public byte[] Assembly();
        public void Parse(byte[] data);
    }
}
