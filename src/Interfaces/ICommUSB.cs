/*
 * The wired device link handed in through DataCentral.SetIConn; CentralCommunication passes live
 * commands on to it.
 */
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Interfaces
{
  public interface ICommUSB
  {
    void SendLiveCommand(Helpers.KOMMANDO command, int parameterID, int value);
  }
}
