/*
 * Parameter IDs of the settings that decide how a multifunction input is shown.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumParameterID
  {
    SK_AN_Settings = 674,
    SK_AN_Settings2 = 690,
    SK_DI_Settings = 706,
    SK_AO1_Startpoint = 755,
    SK_AO1_VentilPosWay = 761,
    SK_AO1_Output = 791,
    SK_IN_Settings = 904,
    SK_Extension_DI_Function = 906,
    SK_Selective_Relays = 918
  }
}
