/*
 * The description of one device parameter that a DAOParaRegister carries: id, visualisations,
 * group and position in the list, visibility, kind, format, range, unit and scaling.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAOParameter
  {
    public int Parameter_ID { get; set; }
    public string VisuIDs { get; set; }
    public int Gruppe { get; set; }
    public int Position { get; set; }
    public bool Sichtbar { get; set; }
    public int ParaTyp { get; set; }
    public string Formatierung { get; set; }
    public double Max { get; set; }
    public int Einheit_ID { get; set; }
    public double Multiplikator { get; set; } = 1;
    public double Divisor { get; set; } = 1;
  }
}
