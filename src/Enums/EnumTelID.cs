/*
 * Diagnostic register numbers that are read directly by number.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumTelID
  {
    PDMultifunk = 208
  }
}
