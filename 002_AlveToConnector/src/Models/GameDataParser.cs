/*
 * Parser callback that reads raw bytes and returns nothing, so its only output is side effects,
 * such as changes to the MdnsLanData instance.
 */
namespace AlveTo.Connector.Models
{
    public delegate void GameDataParser(MdnsLanData instance, byte[] data);
}
