/*
 * Units of measurement; the numbers are the catalogue's Einheit_ID values, which the code casts and compares.
 */
namespace XamarinDatalayerPCL.Enums
{
  /// <summary>
  /// These numbers are the catalogue's Einheit_ID values, so renumbering a member changes which
  /// unit a catalogue entry maps to.
  /// </summary>
  public enum EnumUnit
  {
    Leer = 0,
    Minute = 1,
    Sekunde = 2,
    Ampere = 3,
    Volt = 4,
    Ohm = 5,
    kOhm = 6,
    Celsius = 7,
    Bar = 8,
    MiliAmpere = 9,
    Kelvin = 10,
    Kelvin_pro_Sekunde = 11,
    KiloWatt = 12,
    Stunde = 13,
    Ohm_pro_100ms = 14,
    /// <summary>
    /// No member has the value 15, so casting 15 gives an unnamed value.
    /// </summary>
    Codiert = 16,
    ModuleState = 17,
    Hertz = 18,
    Frei = 19,
    Prozent = 20,
    AmpereStunde = 21,
    Meter_pro_Sekunde = 22,
    Digital = 23,
    /// <summary>
    /// From here on no member has an explicit number. Berechnung4 follows Digital as 24, and each
    /// later member counts on by one, up to Watt at 45. Inserting or reordering a member here
    /// shifts every member after it.
    /// </summary>
    Berechnung4,
    Berechnung4_p,
    Grad_Fahrenheit,
    Gramm,
    IM_MultiFunk_Analog1_p981,
    IM_MultiFunk_LekaIn1,
    IM_MultiFunk_LekaIn1_p706,
    IM_MultiFunk_LekaIn2,
    IM_MultiFunk_MotTempIn,
    IM_MultiFunk_MotTempIn_904,
    IM_MultiFunk_SchaltIn1_p906,
    IM_MultiFunk_TempIn1,
    IM_MultiFunk_TempIn1_p674,
    IM_MultiFunk_TempIn2,
    IM_MultiFunk_TempIn2_p690,
    KiloVA,
    KiloVar,
    KiloVarStunden,
    KiloWattStunde,
    Millimeter_pro_Sekunde,
    Tag,
    Watt
  }
}
