/*
 * Catalogue table of device families, found by the family article code the device reports.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class DAODeviceFamily
  {
    public int GeraeteFam_ID { get; set; }
    public string FamArtikel { get; set; }
  }
}
