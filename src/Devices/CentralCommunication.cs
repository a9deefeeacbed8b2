/*
 * The session's communication object: the BLE link state, the live parameters read from the
 * device and the commands passed on to the device link set by DataCentral.SetIConn.
 */
using System.Collections.ObjectModel;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DataEvents;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Devices
{
  public class CentralCommunication
  {
    public BLEData BLEData { get; } = new BLEData();

    public ObservableCollection<DAOLiveParameter> LiveParameters { get; } = new ObservableCollection<DAOLiveParameter>();

    /// <summary>
    /// DataCentral.Init hands in the session and its access level; nothing here needs them yet.
    /// </summary>
    public CentralCommunication(DataCentral dataCentral, int accessLevel)
    {
    }

    /// <summary>
    /// Throws when no device link has been set; the callers log that.
    /// </summary>
    public void sendLiveCommand(Helpers.KOMMANDO kommando, int parameterID, int wert)
    {
      DataCentral.comm.SendLiveCommand(kommando, parameterID, wert);
    }
  }
}
