/*
 * Catalogue table of the values a page shows: which register (Tel_ID) and part (Tel_Val) and how it is displayed.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class TelegrammInfo
  {
    public int TelegrammInfo_ID { get; set; }
    public int Seite_ID { get; set; }
    public int Tel_ID { get; set; }
    public int Tel_Val { get; set; }
    public int Anzeigetyp_ID { get; set; }
    public int Auswahlliste_ID { get; set; }
  }
}
