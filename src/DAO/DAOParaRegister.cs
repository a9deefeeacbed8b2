/*
 * One device parameter: its catalogue description (paraObj) and the raw value read from the
 * device.
 */
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.DAO
{
  public class DAOParaRegister
  {
    public DAOParameter paraObj { get; set; }
    public int Wert { get; set; }

    public int GetId() => paraObj.Parameter_ID;
    public int GetGroupIndex() => paraObj.Gruppe;
    public int GetPosition() => paraObj.Position;
    public bool GetControlVisible() => paraObj.Sichtbar;
    public int GetParaTyp() => paraObj.ParaTyp;
    public string GetFormatierung() => paraObj.Formatierung ?? "";
    public double GetMax() => paraObj.Max;
    public int GetEinheit() => paraObj.Einheit_ID;
    public int GetWert() => Wert;

    /// <summary>
    /// The raw value scaled by Multiplikator / Divisor; a Celsius value is turned into °F when
    /// isFahrenheit is set.
    /// </summary>
    public double ComputeAWert(int wert, bool isFahrenheit)
    {
      double a = (double)wert * paraObj.Multiplikator / paraObj.Divisor;
      if (isFahrenheit && paraObj.Einheit_ID == (int)EnumUnit.Celsius)
      {
        a = a * 9 / 5 + 32;
      }
      return a;
    }
  }
}
