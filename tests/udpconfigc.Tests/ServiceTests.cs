/*
 * Checks that AbortAsyncOperation stops two pending BeginGetConfigParams calls from ever calling
 * back, and that a later call on the same service still delivers the device's settings from the
 * device list.
 */
using System.Threading;
using com.priroza.udpconfigc.Services;
using Xunit;

namespace com.priroza.udpconfigc.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void AbortedWork_DeliversNothing()
        {
            Ui.Devices("SN0002 eth0 127.0.0.2 255.0.0.0 127.0.0.1 secret");
            UdpConfCService service = new UdpConfCService();
            int delivered = 0;
            service.BeginGetConfigParams("SN0002", (result, isFinalResult, exception) => delivered++, false);
            service.BeginGetConfigParams("SN0002", (result, isFinalResult, exception) => delivered++, false);
            service.AbortAsyncOperation();
            // Three seconds give the aborted operations time to call back if they were going to.
            Thread.Sleep(3000);
            Assert.Equal(0, delivered);

            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                INetworkAddressesModel model = null;
                service.BeginGetConfigParams("SN0002", (result, isFinalResult, exception) => { model = result; done.Set(); }, false);
                // The wait is capped at 20 seconds, so a missing result fails the assertion
                // instead of hanging the run.
                Assert.True(done.WaitOne(20000));
                // The delivered model's first IPv4 address must match the address in the device
                // line.
                Assert.Equal("127.0.0.2", model.FirstIpV4Address.ToString());
            }
        }
    }
}
