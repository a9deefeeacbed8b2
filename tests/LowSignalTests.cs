/*
 * Checks that the LowRSSI message reaches subscribers only for a DataCentral whose BLE signal
 * stays weak, not for one that recovers within 1.5 seconds.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Tests
{
  public class LowSignalTests
  {
    [Fact]
    public void WeakSignalSendsLowRssiOnlyWhileItStaysWeak()
    {
      DispatcherProvider.SetCurrent(new Stubs.TimerDispatcherProvider());
      if (Application.Current == null) new Application();
      var weak = Session.Central(Session.Catalogue());
      var recovering = Session.Central(Session.Catalogue());
      var got = new List<DataCentral>();
      MessagingCenter.Subscribe<DataCentral>(this, "LowRSSI", s => { lock (got) got.Add(s); });

      weak.cC.BLEData.BLESignal = -90;
      recovering.cC.BLEData.BLESignal = -90;
      Thread.Sleep(1500);
      recovering.cC.BLEData.BLESignal = -60;
      SpinWait.SpinUntil(() => got.Count > 0, 10000);
      // Waiting again after the first message gives a late message from the recovering instance
      // time to arrive and fail the assertion.
      Thread.Sleep(1500);

      MessagingCenter.Unsubscribe<DataCentral>(this, "LowRSSI");
      Assert.Equal(new[] { weak }, got);
    }
  }
}
