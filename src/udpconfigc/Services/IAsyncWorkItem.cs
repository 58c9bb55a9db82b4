/*
 * Unit of background work, started with DoWork or stopped with Abort.
 */
namespace com.priroza.udpconfigc.Services
{
    public interface IAsyncWorkItem
    {
        void DoWork();
        void Abort();
    }
}
