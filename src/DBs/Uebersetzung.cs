/*
 * Catalogue table of the texts, per key and two-letter language code.
 */
namespace XamarinDatalayerPCL.DBs
{
  public class Uebersetzung
  {
    public string Schluessel { get; set; }
    public string Sprache { get; set; }
    public string Text { get; set; }
  }
}
