/*
 * Which kind of serial-number header SetSerialNumberHeader builds.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumSerialNumber
  {
    Regular,
    CostumerSerialNumber,
    DeviceDescription,
    EngineeringSample,
    NonVisible
  }
}
