/*
 * How the app is connected to the devices: Bluetooth LE, demo data, USB or a Visio panel.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumConnectTyp
  {
    ConnectBLE,
    ConnectDemo,
    ConnectUSB,
    MX51Visio
  }
}
