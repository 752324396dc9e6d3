/*
 * Origin kinds Local, Remote and Plugin, numbered implicitly from 0.
 */
namespace AlveTo.Connector.Models.Enums
{
    public enum Source
    {
        Local,
        Remote,
        Plugin
    }
}
