/*
 * How a device entry was identified: found in the catalogue, unknown, an old ES device or chosen from a selection.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumDeviceTyp
  {
    DefinedDevice,
    UndefinedDevice,
    oldES,
    DeviceSelection
  }
}
