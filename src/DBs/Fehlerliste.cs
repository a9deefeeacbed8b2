/*
 * Catalogue table of the error codes of a display set: texts, kind (0 red, 1 yellow, 2 green) and the free values (FW_IDs, separated by ';') packed into the extra memory.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class Fehlerliste
  {
    public int DP_ID { get; set; }
    public int Fehlernummer { get; set; }
    public string Uebersetzungs_ID { get; set; }
    public string Uebersetzungs_ID_lang { get; set; }
    public int Art { get; set; }
    public string FW_IDs { get; set; }
  }
}
