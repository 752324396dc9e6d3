/*
 * Three continue actions; None is 0, so a default-initialized value reads as None.
 */
namespace AlveTo.Connector.Services.Interfaces
{
    public enum PacketContinueAction
    {
        None,
        NoSend,
        Skip
    }
}
