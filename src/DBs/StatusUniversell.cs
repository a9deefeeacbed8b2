/*
 * Catalogue table of the texts for universal status values.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class StatusUniversell
  {
    public int Auswahlliste_ID { get; set; }
    public int Wert { get; set; }
    public string Uebersetzungs_ID { get; set; }
  }
}
