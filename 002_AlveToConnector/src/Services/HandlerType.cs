/*
 * Two handler stages with no explicit values, so PreQueue is 0 and PreSend is 1.
 */
namespace AlveTo.Connector.Services
{
    public enum HandlerType
    {
        PreQueue,
        PreSend
    }
}
