/*
 * Motor sensor type chosen per device and stored as an int in the local database; WertNichtGesetzt means not chosen yet.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumMotorTyp
  {
    WertNichtGesetzt,
    PTC
  }
}
