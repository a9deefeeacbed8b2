/*
 * STAND-IN for the wired device link (ICommUSB) that the app hands in with DataCentral.SetIConn.
 * There is no device here: it only records the commands it is sent, in order.
 */
using XamarinDatalayerPCL.Interfaces;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Stubs
{
  public class RecordingCommUSB : ICommUSB
  {
    public List<(Helpers.KOMMANDO Command, int ParameterID, int Value)> Sent { get; } = new List<(Helpers.KOMMANDO, int, int)>();

    public void SendLiveCommand(Helpers.KOMMANDO command, int parameterID, int value)
    {
      lock (Sent)
      {
        Sent.Add((command, parameterID, value));
      }
    }
  }
}
