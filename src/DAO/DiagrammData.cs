/*
 * A chart: one series of points per legend entry, with unit and parameter per series; index k of
 * each array describes the same series.
 */
using System.Collections.ObjectModel;

namespace XamarinDatalayerPCL.DAO
{
  public class DiagrammData
  {
    public string[] legendenText { get; set; }
    public int[] Einheit_ID { get; set; }
    public string[] Parameter_ID { get; set; }
    public ObservableCollection<DiagrammValues>[] werte { get; set; }
    public string xAchseText { get; set; }
    public string yAchseText { get; set; }
    public int diagrammTyp { get; set; }
  }
}
