/*
 * Functional extensions a firmware version offers, parsed from DAODeviceFamilyVersions.Funktionen.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumFunctionalExtensions
  {
    Flashcode
  }
}
