/*
 * Assembly turns an object into bytes; Parse fills it back from them.
 */
namespace AlveTo.Connector.Services.Interfaces
{

    public interface IBinaryStructure
    {
        byte[] Assembly();

        void Parse(byte[] data);
    }
}
