/*
 * A device's identity and the choices stored for it in the local database (table DAODevice),
 * keyed by DP_ID, article number and serial number. DeviceTyp and PE_Filenummer belong to the
 * session only and are not stored.
 */
using SQLite;
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.DAO
{
  public class DAODevice
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public int DP_ID { get; set; }
    public int Artikelnr { get; set; }
    public int Seriennr { get; set; }
    public EnumMotorTyp Motortyp { get; set; }
    public EnumEinzelTyp HeissgasTyp { get; set; }
    public EnumEinzelTyp OelTyp { get; set; }
    public string Bezeichnung { get; set; }
    public string anlage { get; set; }
    public string kunde { get; set; }
    public string standort { get; set; }

    [Ignore]
    public EnumDeviceTyp DeviceTyp { get; set; }

    /// <summary>
    /// The PE file number the device reports; "0" until it has been read.
    /// </summary>
    [Ignore]
    public string PE_Filenummer { get; set; } = "0";
  }
}
