/*
 * Catalogue table of the live-log channels of a display set, in column order (PositionInListe).
 */
namespace XamarinDatalayerPCL.DBs
{
  public class LogInfo
  {
    public int DP_ID { get; set; }
    public int Visu_ID { get; set; }
    public int PositionInListe { get; set; }
    public int Tel_ID { get; set; }
    public int Tel_Val { get; set; }
    public int Anzeigetyp_ID { get; set; }
    public int Auswahlliste_ID { get; set; }
    public int Einheit_ID { get; set; }
    public string Parameter_ID { get; set; }
    public string Uebersetzungs_ID { get; set; }
  }
}
