/*
 * Lang enum, ending in a Max sentinel, and an item interface adding Serial and Password.
 */
namespace com.priroza.udpconfigc
{
    public enum Lang
    {
        LangID,
        English,
        German,
        Max
    }

    public interface IUdpConfItem : IConfigItem
    {
        string Serial { get; }
        AgingPassword Password { get; }
    }
}
