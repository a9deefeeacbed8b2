/*
 * Catalogue table of devices: one row per article number and app variant, in a device family.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class DAODeviceList
  {
    public int Geraete_ID { get; set; }
    public int Fam_ID { get; set; }
    public string Artikelnr { get; set; }
    public int AppVariante { get; set; }
  }
}
