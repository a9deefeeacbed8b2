/*
 * Catalogue table of parameter formats that replace a parameter's own format for one display set.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class DAOParaFormat
  {
    public int DP_ID { get; set; }
    public int Visu_ID { get; set; }
    public int Parameter_ID { get; set; }
    public string Formatierung { get; set; }
  }
}
