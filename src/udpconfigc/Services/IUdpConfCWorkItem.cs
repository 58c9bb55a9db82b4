/*
 * Async work item that also holds a settable UdpConfCService reference.
 */
namespace com.priroza.udpconfigc.Services
{
    public interface IUdpConfCWorkItem : IAsyncWorkItem
    {
        UdpConfCService Service { get; set; }
    }
}
