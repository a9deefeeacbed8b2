/*
 * Catalogue table of the PDF report layout of a display set: one entry per row, in blocks (PDFBlock_ID counts from 1).
 */
namespace XamarinDatalayerPCL.DBs
{
  public class PDFInfo
  {
    public int PDFInfo_ID { get; set; }
    public int DP_ID { get; set; }
    public int Visu_ID { get; set; }
    public int PDFBlock_ID { get; set; }
    public int PositionAufSeite { get; set; }
    public int Tel_ID { get; set; }
    public int Tel_Val { get; set; }
    public int Anzeigetyp_ID { get; set; }
    public int? Einheit_ID { get; set; }
    public string Uebersetzungs_ID { get; set; }
  }
}
