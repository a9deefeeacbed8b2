/*
 * State of the Bluetooth LE link that DataCentral watches: the signal strength (RSSI, dBm).
 */
using XamarinDatalayerPCL.Base;

namespace XamarinDatalayerPCL.DataEvents
{
  public class BLEData : ChangeProperty
  {
    private int bleSignal;

    public int BLESignal
    {
      get => bleSignal;
      set => SetProperty(ref bleSignal, value);
    }
  }
}
