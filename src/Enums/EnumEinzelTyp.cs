/*
 * Hot-gas or oil sensor type chosen per device and stored as an int in the local database; WertNichtGesetzt means not chosen yet.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumEinzelTyp
  {
    WertNichtGesetzt,
    PTC
  }
}
