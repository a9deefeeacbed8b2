/*
 * Catalogue table linking a device and a family version to the display set (DP_ID, VISU_ID) and the PE config file it uses.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class DAOParaDeviceVersion
  {
    public int Geraete_ID { get; set; }
    public int FamVersion_ID { get; set; }
    public int DP_ID { get; set; }
    public int VISU_ID { get; set; }
    public int ConfigFile_PE { get; set; }
  }
}
