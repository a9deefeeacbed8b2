/*
 * Catalogue table of the free values of an error: label, bit range in the extra memory, scaling and unit.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class FehlerFreierWert
  {
    public int FW_ID { get; set; }
    public string Uebersetzungs_ID { get; set; }
    public int BitsVon { get; set; }
    public int BitsBis { get; set; }
    public float Multiplikator { get; set; } = 1;
    public float Divisor { get; set; } = 1;
    public int? Einheit_ID { get; set; }
  }
}
