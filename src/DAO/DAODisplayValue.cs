/*
 * One value shown on a device page: its text and unit, how it is displayed, the telegram block it
 * comes from and, for error memories, event lists and charts, the data behind it.
 */
using System.Collections.ObjectModel;

namespace XamarinDatalayerPCL.DAO
{
  public class DAODisplayValue
  {
    public int id { get; set; }
    public int anzeigeTyp { get; set; }
    public int TelegrammBlock { get; set; }
    public string Wert { get; set; }
    public string Einheit { get; set; }
    public ObservableCollection<DAOError> ErrorData { get; set; }
    public ObservableCollection<DAOError> EreignisListe { get; set; }
    public DiagrammData DiagrammData { get; set; }
  }
}
