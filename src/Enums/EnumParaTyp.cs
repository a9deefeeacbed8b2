/*
 * Kind of a device parameter (DAOParaRegister.GetParaTyp), matching the catalogue's ParaTyp ids in order.
 */
namespace XamarinDatalayerPCL.Enums
{
  public enum EnumParaTyp
  {
    TYP_RAW,
    TYP_SELECT,
    TYP_BOOLEAN,
    TYP_BOOLEAN_DIRECT,
    TYP_COUNTER,
    TYP_TIMESTAMP,
    TYP_ALARM,
    TYP_BITALARM,
    TYP_IPADDRESS,
    TYP_PASSWORD,
    TYP_CHECK_CHANGE_PASSWORD,
    TYP_LOCK,
    TYP_SENSORINFO,
    TYP_INDIV_PARA
  }
}
