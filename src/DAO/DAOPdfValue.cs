/*
 * One entry of the PDF report, filled by PdfFüllen from the PDF layout and the device's values.
 */
using System.Collections.ObjectModel;

namespace XamarinDatalayerPCL.DAO
{
  public class DAOPdfValue
  {
    public int Id { get; set; }
    public int AnzeigeTyp { get; set; }
    public int PositionAufSeite { get; set; }
    public int TelegrammBlock { get; set; }
    public string Beschriftung { get; set; }
    public string Wert { get; set; }
    public string Einheit { get; set; }
    public ObservableCollection<DAOError> ErrorData { get; set; }
    public ObservableCollection<DAOError> Ereignisspeicher { get; set; }
    public List<DAODisplay> ParaList { get; set; }
    public DiagrammData DiagrammData { get; set; }
  }
}
