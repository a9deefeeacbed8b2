/*
 * The app's local store of per-device choices (sensor types, name, plant, customer, location),
 * one DAODevice row per DP_ID, article number and serial number. The table is created on first
 * use.
 */
using SQLite;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Interfaces;

namespace XamarinDatalayerPCL.DBs
{
  /// <summary>
  /// Every method works on the sqlite-net connection opened once in the constructor. A device's row
  /// is found by the triple DP_ID, article number and serial number; no other column is used to
  /// find it.
  /// </summary>
  public class LocalDatabase
  {
    private readonly SQLiteConnection database;

    public LocalDatabase(ISQLConnectionService sqlConnectionService)
    {
      database = sqlConnectionService.GetLocalConnection();
      // The table is created before any other call, so a newly constructed instance can read and
      // write at once. Constructing it again for an existing database keeps the stored rows.
      database.CreateTable<DAODevice>();
    }

    public void addDevice(int dpID, int artikelnr, int seriennr, EnumMotorTyp motorTyp, EnumEinzelTyp heissgasTyp, EnumEinzelTyp oelTyp, string bezeichnung, string anlage, string kunde, string standort)
    {
      // Nothing checks for an existing row with the same triple. Calling this twice for one device
      // stores two rows, and getDevice then returns whichever it finds first.
      database.Insert(new DAODevice
      {
        DP_ID = dpID,
        Artikelnr = artikelnr,
        Seriennr = seriennr,
        Motortyp = motorTyp,
        HeissgasTyp = heissgasTyp,
        OelTyp = oelTyp,
        Bezeichnung = bezeichnung,
        anlage = anlage,
        kunde = kunde,
        standort = standort
      });
    }

    /// <summary>
    /// Null when the device has no stored entry.
    /// </summary>
    public DAODevice getDevice(int dpID, int artikelnr, int seriennr)
    {
      // All three keys must match. The same DP_ID and serial number with another article number
      // gives null.
      return database.Table<DAODevice>().FirstOrDefault(d => d.DP_ID == dpID && d.Artikelnr == artikelnr && d.Seriennr == seriennr);
    }

    /// <summary>
    /// Each setter changes exactly one field through Aendern and leaves the row's other fields as
    /// stored.
    /// </summary>
    public void setMotorTyp(int dpID, int artikelnr, int seriennr, EnumMotorTyp typ) => Aendern(dpID, artikelnr, seriennr, d => d.Motortyp = typ);
    public void setHeissgasTyp(int dpID, int artikelnr, int seriennr, EnumEinzelTyp typ) => Aendern(dpID, artikelnr, seriennr, d => d.HeissgasTyp = typ);
    public void setOelTyp(int dpID, int artikelnr, int seriennr, EnumEinzelTyp typ) => Aendern(dpID, artikelnr, seriennr, d => d.OelTyp = typ);
    public void setBezeichnung(int dpID, int artikelnr, int seriennr, string text) => Aendern(dpID, artikelnr, seriennr, d => d.Bezeichnung = text);
    public void setAnlage(int dpID, int artikelnr, int seriennr, string text) => Aendern(dpID, artikelnr, seriennr, d => d.anlage = text);
    public void setKunde(int dpID, int artikelnr, int seriennr, string text) => Aendern(dpID, artikelnr, seriennr, d => d.kunde = text);
    public void setStandort(int dpID, int artikelnr, int seriennr, string text) => Aendern(dpID, artikelnr, seriennr, d => d.standort = text);

    /// <summary>
    /// WertNichtGesetzt when the device has no stored entry.
    /// </summary>
    public int getMotorTyp(int dpID, int artikelnr, int seriennr) => (int)(getDevice(dpID, artikelnr, seriennr)?.Motortyp ?? EnumMotorTyp.WertNichtGesetzt);
    /// <summary>
    /// The enum is cast to its number, so a device with no row gives 0, the WertNichtGesetzt
    /// member.
    /// </summary>
    public int getHeissgasTyp(int dpID, int artikelnr, int seriennr) => (int)(getDevice(dpID, artikelnr, seriennr)?.HeissgasTyp ?? EnumEinzelTyp.WertNichtGesetzt);
    public int getOelTyp(int dpID, int artikelnr, int seriennr) => (int)(getDevice(dpID, artikelnr, seriennr)?.OelTyp ?? EnumEinzelTyp.WertNichtGesetzt);

    /// <summary>
    /// Changes the stored entry, creating it first when the device has none.
    /// </summary>
    private void Aendern(int dpID, int artikelnr, int seriennr, Action<DAODevice> aenderung)
    {
      DAODevice device = getDevice(dpID, artikelnr, seriennr);
      if (device == null)
      {
        // The new row carries only the three keys. The enums default to WertNichtGesetzt and the
        // text fields to null. So calling setKunde on an unknown device stores the customer text,
        // with the sensor types not set.
        device = new DAODevice { DP_ID = dpID, Artikelnr = artikelnr, Seriennr = seriennr };
        // The insert comes first so that the Update below has a stored row to change.
        database.Insert(device);
      }
      // The change is made on the object in memory, and it only reaches the database through the
      // Update that follows.
      aenderung(device);
      database.Update(device);
    }
  }
}
