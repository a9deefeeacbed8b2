/*
 * Groups a page's title, id and position with an observable collection of displayed values.
 */
using System.Collections.ObjectModel;

namespace XamarinDatalayerPCL.DAO
{
  public class DAOPage
  {
    public string seitenTitel { get; set; }
    public int id { get; set; }
    public ObservableCollection<DAODisplayValue> werte { get; set; }
    public int position { get; set; }
  }
}
