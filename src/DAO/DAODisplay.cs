/*
 * One label/value line of a PDF entry's parameter list.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAODisplay
  {
    public string Beschriftung { get; set; }
    public string Wert { get; set; }
  }
}
