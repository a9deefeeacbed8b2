/*
 * Switch positions of the inverter's multifunction inputs, as the device reports them per input.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumPD_Inverter
  {
    NotUsed = 0,
    MotTIn = 1,
    MotTInElectr = 2,
    MotThermoSwitch = 3,
    AN1_TIn = 1,
    AN1_S1_TIn = 2,
    AN2_Analog = 4,
    AN2_S2_TIn = 2,
    AN2_S2_log = 4,
    DI1_log = 3
  }
}
