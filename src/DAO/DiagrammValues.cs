/*
 * One chart point: the x label (a time text) and the value.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DiagrammValues
  {
    public string Name { get; set; }
    public double Value { get; set; }

    public DiagrammValues(string name, double value)
    {
      Name = name;
      Value = value;
    }
  }
}
