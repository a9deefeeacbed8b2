/*
 * Turns raw diagnostic data of a connected device into display text and values: unit labels, error
 * messages with values unpacked from their extra bit field, elapsed and absolute error times, LED
 * states, and operating-time totals and shares. Most methods read register values from daoFactory
 * by device index or live parameters from cC, look texts up through diagnosticDB and
 * GetLocalizedString, and treat long.MaxValue as a missing register value. SetErrorDetails calls
 * IdUnitToUnitText for each unpacked value. SetTimeDiff stores the raw distance of each error, and
 * SetTimeAbsolut later reads it for every entry before the one it dates, so the distances must be
 * set first. The _future variants read the two time values as one linear minute count, while the
 * others use a stepped minutes-then-hours scale. Every method catches its own exceptions, logs
 * them with INTError.ErrEintrag, and returns or leaves whatever was set before the failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Devices;
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.Misc
{
    /// <summary>
    /// This class provides methods for reading, downloading and writing data from outside the project (app, devices)
    /// and storing them in a data base.
    /// </summary>
    public partial class DataCentral
    {
        /// <summary>
        /// Provides the textual representation of the passed enum parameter according to the Enums.EnumUnit enum type.
        /// </summary>
        /// <param name="idEinheit">Value of the enum. If null is passed an empty string is returned.</param>
        /// <param name="GeräteIndex">index of the device</param>
        /// <returns></returns>
        public string IdUnitToUnitText(int? idEinheit, int GeräteIndex)
        {
            // Stays empty when idEinheit is null, for Leer, for several sensor-mode cases, and
            // when an exception is caught before a case assigns it, so callers get an empty label
            // rather than an error.
            string UnitText = "";

            try
            {
                if (idEinheit != null)
                {
                    // The non-null value is cast straight to EnumUnit; a code with no matching
                    // case falls to the default and yields "0" rather than an empty string.
                    switch ((EnumUnit)idEinheit)
                    {
                        case EnumUnit.Leer:
                            break;

                        case EnumUnit.Minute:
                            UnitText = GetLocalizedString("e_Minute");
                            break;

                        case EnumUnit.Sekunde:
                            UnitText = GetLocalizedString("e_Second");
                            break;

                        case EnumUnit.Ampere:
                            UnitText = GetLocalizedString("e_Ampere");
                            break;

                        case EnumUnit.Volt:
                            UnitText = GetLocalizedString("e_Volt");
                            break;

                        case EnumUnit.Ohm:
                            UnitText = GetLocalizedString("e_Ohm");
                            break;

                        case EnumUnit.kOhm:
                            UnitText = GetLocalizedString("e_kOhm");
                            break;

                        case EnumUnit.Celsius:
                            // Helpers.isFahrenheit acts as the imperial switch for every unit pair
                            // in this switch: it swaps Celsius for Fahrenheit, bar for PSI, and
                            // both m/s and mm/s for in/s. This method only picks the label; it
                            // converts no number.
                            if (Helpers.isFahrenheit)
                            {
                                UnitText = GetLocalizedString("e_GradFahrenheit");
                            }
                            else
                            {
                                UnitText = GetLocalizedString("e_GradCelsius");
                            }
                            break;

                        case EnumUnit.Bar:
                            if (Helpers.isFahrenheit)
                            {
                                UnitText = GetLocalizedString("e_PSI");
                            }
                            else
                            {
                                UnitText = GetLocalizedString("e_Bar");
                            }
                            break;

                        case EnumUnit.MiliAmpere:
                            UnitText = GetLocalizedString("e_mAmpere");
                            break;

                        case EnumUnit.Kelvin:
                            UnitText = GetLocalizedString("e_K");
                            break;

                        case EnumUnit.Kelvin_pro_Sekunde:
                            UnitText = GetLocalizedString("e_K_s");
                            break;

                        case EnumUnit.KiloWatt:
                            UnitText = GetLocalizedString("e_kW");
                            break;

                        case EnumUnit.Stunde:
                            UnitText = GetLocalizedString("e_Hour");
                            break;

                        case EnumUnit.Ohm_pro_100ms:
                            // Reuses the localized ohm label and appends a fixed, untranslated
                            // "/100ms" suffix.
                            UnitText = GetLocalizedString("e_Ohm") + "/100ms";
                            break;

                        case EnumUnit.Codiert:
                            // Returns a fixed literal instead of a localized label; ModuleState
                            // and Frei below do the same with their own literals.
                            UnitText = "??16";
                            break;

                        case EnumUnit.ModuleState:
                            UnitText = "??17";
                            break;

                        case EnumUnit.Hertz:
                            UnitText = GetLocalizedString("e_Hertz");
                            break;

                        case EnumUnit.Frei:
                            UnitText = "??19";
                            break;

                        case EnumUnit.Prozent:
                            UnitText = GetLocalizedString("e_Prozent");
                            break;

                        case EnumUnit.AmpereStunde:
                            UnitText = GetLocalizedString("e_Ah");
                            break;

                        case EnumUnit.Meter_pro_Sekunde:
                            if (Helpers.isFahrenheit)
                            {
                                UnitText = GetLocalizedString("e_in_s");
                            }
                            else
                            {
                                UnitText = GetLocalizedString("e_m_s");
                            }
                            break;

                        case EnumUnit.Millimeter_pro_Sekunde:
                            if (Helpers.isFahrenheit)
                            {
                                UnitText = GetLocalizedString("e_in_s");
                            }
                            else
                            {
                                UnitText = GetLocalizedString("e_mm_s");
                            }
                            break;

                        case EnumUnit.Watt:
                            UnitText = GetLocalizedString("e_W");
                            break;

                        case EnumUnit.Digital:
                            UnitText = GetLocalizedString("e_DI");
                            break;

                        case EnumUnit.Berechnung4:
                            // This label is built from device data rather than from a resource:
                            // the four nibbles of diagnostic register 207 of the device at
                            // GeräteIndex.
                            DAODeviceRawData rd = daoFactory.GetDAORohdatenAtIndex(GeräteIndex);
                            // The leading ToString turns every following + into string
                            // concatenation, so nibbles 1, 2, 3 and 4 give "1234" rather than the
                            // sum 10.
                            UnitText = rd.GetDiagnoseRegisterAtIndex(207).GetLowNibble1().ToString() +
                                rd.GetDiagnoseRegisterAtIndex(207).GetHighNibble1() +
                                rd.GetDiagnoseRegisterAtIndex(207).GetLowNibble2() +
                                rd.GetDiagnoseRegisterAtIndex(207).GetHighNibble2();
                            break;

                        case EnumUnit.Berechnung4_p:
                            string erwValue = "";
                            // Takes the first live parameter with ID 981 whose value is not null;
                            // if there is none, the label stays empty.
                            foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                            {
                                if (liveParameter.ParameterID == 981 && liveParameter.Value != null) //variablen in erw zustand
                                {
                                    erwValue = liveParameter.Value.ToString();
                                    break;
                                }
                            }
                            UnitText = erwValue;
                            break;

                        case EnumUnit.KiloVar:
                            UnitText = GetLocalizedString("e_kvar");
                            break;

                        case EnumUnit.KiloVA:
                            UnitText = GetLocalizedString("e_kVA");
                            break;

                        case EnumUnit.KiloVarStunden:
                            UnitText = GetLocalizedString("e_kvarh");
                            break;

                        case EnumUnit.IM_MultiFunk_MotTempIn:
                            // The second value of register 214 selects the label. 1 or 2 gives a
                            // temperature label that honours Helpers.isFahrenheit, 3 gives ohm,
                            // and any other value, including 0 and negatives, gives an empty
                            // label.
                            long i74v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(214).GetValue2();
                            if (i74v1 > 0 && i74v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i74v1 > 2 && i74v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else if (i74v1 > 3)
                            {
                                UnitText = "";
                            }
                            else
                            {
                                UnitText = "";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_MotTempIn_904:
                            // long.MaxValue marks that parameter 904 is not in the live list. It
                            // falls into the > 3 branch, so a missing parameter yields an empty
                            // label, while a value of 0 or below yields "--".
                            long i78v1 = long.MaxValue;
                            foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                            {
                                if (liveParameter.ParameterID == (int)EnumParameterID.SK_IN_Settings)
                                {
                                    // Convert.ToInt32 turns a null string into 0 and throws on
                                    // non-numeric text. The exception is caught at the end of the
                                    // method, which then returns the empty label.
                                    i78v1 = Convert.ToInt32(liveParameter.Value);
                                    break;
                                }
                            }
                            if (i78v1 > 0 && i78v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i78v1 > 2 && i78v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else if (i78v1 > 3)
                            {
                                UnitText = "";
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_TempIn1:
                            // Same rule as above (1 or 2 gives temperature, 3 gives ohm), read
                            // from the low first nibble of register 208; the other nibbles of that
                            // register drive the three register-based inputs further down.
                            long i81v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                            if (i81v1 > 0 && i81v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i81v1 > 2 && i81v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else
                            {
                                UnitText = "";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_TempIn1_p674:
                            // A missing parameter 674 leaves long.MaxValue, which matches neither
                            // range and ends in "--". The Count check only skips a loop that would
                            // find nothing anyway.
                            long i85v1 = long.MaxValue;
                            if (cC.LiveParameters.Count > 0)
                            {
                                foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                                {

                                    if (liveParameter.ParameterID == (int)EnumParameterID.SK_AN_Settings)
                                    {
                                        i85v1 = Convert.ToInt32(liveParameter.Value);
                                        break;
                                    }
                                }
                            }
                            if (i85v1 > 0 && i85v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i85v1 > 2 && i85v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_Analog1_p981:
                            // The raw value of parameter 981 itself becomes the label, or "--"
                            // when that parameter is absent.
                            string StringWert = "--";
                            if (cC.LiveParameters.Count > 0)
                            {
                                foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                                {

                                    if (liveParameter.ParameterID == 981)
                                    {
                                        StringWert = liveParameter.Value;
                                        break;
                                    }
                                }
                            }
                            UnitText = StringWert;
                            break;

                        case EnumUnit.IM_MultiFunk_TempIn2:
                            // Uses the high first nibble of register 208 with the same mapping as
                            // the first temperature input: 1 or 2 gives temperature, 3 gives ohm,
                            // anything else gives an empty label.
                            long i93v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble1();
                            if (i93v1 > 0 && i93v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i93v1 > 2 && i93v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else
                            {
                                UnitText = "";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_TempIn2_p690:
                            // Behaves like the parameter 674 case: an absent parameter, or a value
                            // outside 1 to 3, gives "--".
                            long i97v1 = long.MaxValue;
                            foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                            {

                                if (liveParameter.ParameterID == (int)EnumParameterID.SK_AN_Settings2)
                                {
                                    i97v1 = Convert.ToInt32(liveParameter.Value);
                                    break;
                                }
                            }

                            if (i97v1 > 0 && i97v1 < 3)
                            {
                                if (Helpers.isFahrenheit)
                                {
                                    UnitText = GetLocalizedString("e_GradFahrenheit");
                                }
                                else
                                {
                                    UnitText = GetLocalizedString("e_GradCelsius");
                                }
                            }
                            else if (i97v1 > 2 && i97v1 < 4)
                            {
                                UnitText = GetLocalizedString("e_Ohm");
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_LekaIn1:
                            // Reads the low second nibble of register 208. 1 or 2 gives kOhm;
                            // every other value, including 0, gives "--".
                            long i102v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble2();
                            if (i102v1 > 0 && i102v1 < 3)
                            {
                                UnitText = GetLocalizedString("e_kOhm");
                            }
                            else if (i102v1 > 2)
                            {
                                UnitText = "--";
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_LekaIn1_p706:
                            // Unlike the register-based input, any value above 2 gives an empty
                            // label, and this includes a missing parameter 706 left at
                            // long.MaxValue. Only values of 0 or below give "--".
                            long i106v1 = long.MaxValue;
                            foreach (DAOLiveParameter liveParameter in cC.LiveParameters)
                            {

                                if (liveParameter.ParameterID == (int)EnumParameterID.SK_DI_Settings)
                                {
                                    i106v1 = Convert.ToInt32(liveParameter.Value);
                                    break;
                                }
                            }
                            if (i106v1 > 0 && i106v1 < 3)
                            {
                                UnitText = GetLocalizedString("e_kOhm");
                            }
                            else if (i106v1 > 2)
                            {
                                UnitText = "";
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.IM_MultiFunk_LekaIn2:
                            // Reads the high second nibble of register 208, mapped like the low
                            // one: only 1 or 2 gives kOhm.
                            long i112v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble2();
                            if (i112v1 > 0 && i112v1 < 3)
                            {
                                UnitText = GetLocalizedString("e_kOhm");
                            }
                            else if (i112v1 > 2)
                            {
                                UnitText = "--";
                            }
                            else
                            {
                                UnitText = "--";
                            }
                            break;

                        case EnumUnit.Tag:
                            UnitText = GetLocalizedString("e_Day");
                            break;

                        case EnumUnit.KiloWattStunde:
                            UnitText = GetLocalizedString("e_kWh");
                            break;

                        case EnumUnit.IM_MultiFunk_SchaltIn1_p906:
                            UnitText = "";
                            break;

                        case EnumUnit.Gramm:
                            UnitText = GetLocalizedString("e_Gramm");
                            break;

                        case EnumUnit.Grad_Fahrenheit:
                            // Always returns the Fahrenheit label, whatever Helpers.isFahrenheit
                            // says.
                            UnitText = GetLocalizedString("e_GradFahrenheit");
                            break;

                        default:
                            // Unit codes without a case show "0" instead of an empty label.
                            UnitText = "0";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the method name, the label built so far is
                // returned, and nothing is thrown to the caller.
                INTError.ErrEintrag(TAG + ".IdUnitToUnitText", ex);
            }
            return UnitText;
        }

        /// <summary>
        /// Sets the error message details.
        /// </summary>
        /// <param name="e">Error object</param>
        /// <param name="kennung">Kennung</param>
        /// <param name="telegrammBlock">The block of the diagnostic data</param>
        public void SetErrorDetails(DAOError e, int kennung, int telegrammBlock)
        {
            try
            {
                // A null code clears both messages and the free value and sets type 1, without any
                // database lookup.
                if (e.ErrorCode == null)
                {
                    e.ErrorMessageShort = "";
                    e.ErrorMessageLong = "";
                    e.ErrorType = 1;  //0=rot, 1=gelb, 2=grün
                    e.FreierWert = "";
                }
                else
                {
                    // Collects the extra-value text. It stays empty when the error has no
                    // catalogue entry, no FW_IDs or no Zusatzspeicher, and it is written to
                    // FreierWert at the end of the non-null path.
                    string s = "";
                    // int.Parse throws on a non-numeric code; the catch then logs it, and all
                    // fields of e keep their earlier values.
                    int k = int.Parse(e.ErrorCode);
                    // The catalogue lookup is keyed by kennung and the numeric code together.
                    Fehlerliste fe = diagnosticDB.GetFehlerlisteObj(kennung, k);
                    if (fe != null)
                    {
                        e.ErrorMessageShort = GetLocalizedString(fe.Uebersetzungs_ID);
                        e.ErrorMessageLong = GetLocalizedString(fe.Uebersetzungs_ID_lang);
                        e.ErrorType = fe.Art;
                        if (fe.FW_IDs != null)
                        {
                            if (!string.IsNullOrEmpty(fe.FW_IDs))
                            {
                                string[] FW_IDs;

                                // Each semicolon-separated segment must be a plain integer,
                                // because StringSplitOptions.None keeps empty segments and
                                // int.Parse rejects them.
                                FW_IDs = fe.FW_IDs.Split(new string[] { ";" }, StringSplitOptions.None);
                                foreach (string w in FW_IDs)
                                {
                                    int fw_Parameter = int.Parse(w);
                                    // Each ID resolves to the label, bit range, scale and unit of
                                    // one value packed into the error's Zusatzspeicher.
                                    FehlerFreierWert wert = diagnosticDB.GetFehlerFreierWertObj(fw_Parameter);

                                    if (e.Zusatzspeicher != null)
                                    {
                                        s = s + GetLocalizedString(wert.Uebersetzungs_ID) + " ";
                                        int bitVon = wert.BitsVon;
                                        int bitbis = wert.BitsBis;
                                        // Zusatzspeicher is parsed as hexadecimal text on every
                                        // pass. A non-hex string throws, which skips the final
                                        // assignment and leaves FreierWert unchanged.
                                        int z = int.Parse(e.Zusatzspeicher, NumberStyles.HexNumber);

                                        // Extracts bits BitsVon to BitsBis inclusive by shifting
                                        // right, then masking with 2^width − 1. For "1A2B" with
                                        // BitsVon 4 and BitsBis 7, 0x1A2B >> 4 is 0x1A2, the mask
                                        // is 15 and the field is 2.
                                        int z2 = z >> bitVon;
                                        int bitmaske = (int)System.Math.Pow(2, bitbis - bitVon + 1) - 1;

                                        // The field is scaled by Multiplikator and then divided by
                                        // Divisor; with 3 and 2, the field value 2 becomes 3.
                                        float z1 = (z2 & bitmaske) * wert.Multiplikator / wert.Divisor;
                                        // Each value is appended with its unit and a comma, so the
                                        // finished text ends with ", ". The unit is resolved for
                                        // GetActualDevice() rather than for a passed device index.
                                        s = s + z1.ToString() + " " + IdUnitToUnitText(wert.Einheit_ID, GetActualDevice()) + ", ";
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a catalogue entry, only the short message is set: the localized
                        // b_Fehlernummer text followed by the raw code. The long message and the
                        // type keep their previous values.
                        e.ErrorMessageShort = GetLocalizedString("b_Fehlernummer") + ": " + e.ErrorCode;
                    }

                    e.FreierWert = s;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetErrorDetails", ex);
            }
        }

        /// <summary>
        /// Returns the elapsed time since the last occurrence of the error.
        /// </summary>
        /// <param name="i72v1">First value of the time vector.</param>
        /// <param name="i72v2">Second value of the time vector.</param>
        /// <returns></returns>
        public string GetTimeLastError(long i72v1, long i72v2)
        {
            string TimeDiff = "";
            int time = 0;
            try
            {
                // Offset, in minutes, is the starting value, so the result is the time since the
                // error plus that offset.
                time = Offset;

                // long.MaxValue in either input marks a missing register value and yields the
                // localized b_KeineAngabe text.
                if (i72v1 == long.MaxValue || i72v2 == long.MaxValue)
                {
                    TimeDiff = GetLocalizedString("b_KeineAngabe");
                }
                else
                {
                    // The first value uses a stepped scale. 0 to 120 counts minutes, and values
                    // above 120 count hours starting at 3, so 121 adds (121 − 118) × 60 = 180
                    // minutes. Negative values add nothing.
                    if (i72v1 > 120)
                    {
                        time += ((int)(i72v1 - 118)) * 60;
                    }
                    else if (i72v1 >= 0)
                    {
                        time += (int)i72v1;
                    }

                    // A positive second value adds (value + 5) whole days on top of the first
                    // value; for example, 1 adds 6 × 1440 = 8640 minutes.
                    if (i72v2 > 0)
                    {
                        time += (int)(i72v2 + 5) * 24 * 60;
                    }

                    // Splits the minutes into days, hours and minutes, each followed by its
                    // localized label. With Offset 0 and inputs 121 and 0, this gives 0 days, 3
                    // hours, 0 minutes.
                    TimeDiff = Convert.ToString(time / 1440) + " " + GetLocalizedString("e_Day") + " ";
                    time %= 1440;
                    TimeDiff = TimeDiff + Convert.ToString(time / 60) + " " + GetLocalizedString("e_Hour") + " ";
                    time %= 60;
                    TimeDiff = TimeDiff + Convert.ToString(time) + " " + GetLocalizedString("e_Minute");
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetTimeLastError", ex);
            }
            return TimeDiff;
        }

        /// <summary>
        /// Reads the two values as one linear minute count, low + 65535 × high, instead of the
        /// stepped scale of GetTimeLastError; missing values again give b_KeineAngabe.
        /// </summary>
        public string GetTimeLastError_future(long i72v1, long i72v2)
        {
            string TimeDiff = "";
            long time;
            var day_String = "";
            var hour_String = "";
            var minute_String = "";
            long i = 0;
            try
            {

                if (i72v1 == long.MaxValue || i72v2 == long.MaxValue)
                {
                    TimeDiff = GetLocalizedString("b_KeineAngabe");
                }
                else
                {
                    // With inputs 100 and 1, this is 65635 minutes before Offset is added.
                    time = i72v1 + 65535 * i72v2;
                    time += Offset;
                    // Day and hour parts appear only when they are not zero, but minutes always
                    // appear. 65635 gives 45 days, 13 hours, 55 minutes, while 59 gives just 59
                    // minutes.
                    if (time >= 1440)
                    {
                        i = time / 1440;
                        day_String = Convert.ToString(i) + " " + GetLocalizedString("e_Day") + " ";
                        time -= i * 1440;
                    }
                    if (time >= 60)
                    {
                        i = time / 60;
                        hour_String = Convert.ToString(i) + " " + GetLocalizedString("e_Hour") + " ";
                        time -= i * 60;
                    }
                    TimeDiff = day_String + hour_String + minute_String;
                    TimeDiff = TimeDiff + Convert.ToString(time) + " " + GetLocalizedString("e_Minute");
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetTimeLastError_future", ex);
            }
            return TimeDiff;
        }

        /// <summary>
        /// Sets the absolut time of the specific error message.
        /// </summary>
        /// <param name="index">Index of the error message within the collection</param>
        /// <param name="zeit">The value of the time difference in minutes.</param>
        /// <param name="errorData">The collection in which the specific error message is saved.</param>
        /// <param name="GeräteIndex">index of the device</param>
        public void SetTimeAbsolut(int index, int zeit, ObservableCollection<DAOError> errorData,int GeräteIndex)
        {
            try
            {
                // Every entry before index must be non-null, because their stored distances are
                // subtracted below; a null skips the update and leaves TimeAbsolut unchanged. An
                // index beyond the collection makes ElementAt throw, and the catch logs it.
                bool letztenFehlerErmitteln = true;
                for (int i = 0; i < index; i++)
                {
                    if (errorData.ElementAt(i) == null)
                    {
                        letztenFehlerErmitteln = false;
                    }
                }

                // Register 72 must also report a valid value; otherwise no time is set.
                if (letztenFehlerErmitteln &&
                    daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(72).GetIsValue())
                {
                    DateTime aktuelleZeit = DateTime.Now;
                    //calculate difference by 16bit time
                    long i72v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(72).GetValue2();
                    long i73v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(72).GetValue1();
                    // Unlike GetTimeLastError, a positive second value replaces the first, so the
                    // distance is then (value + 5) days alone. Otherwise the first value counts
                    // minutes up to 120 and hours above that, so 130 becomes 12 × 60 = 720
                    // minutes.
                    if (i72v1 > 0)
                    {
                        i73v1 = (i72v1 + 5) * 24 * 60;
                    }
                    else if (i73v1 > 120)
                    {
                        i73v1 = (i73v1 - (120 - 2)) * 60;
                    }

                    // Subtracting the register distance and then Offset already gives the final
                    // time for entry 0.
                    aktuelleZeit = aktuelleZeit.AddMinutes(
                        -i73v1); //16bit time distance of the last error from now
                    aktuelleZeit = aktuelleZeit.AddMinutes(
                        -Offset); //time offset (calculated at app start)

                    //subtract each time dif of errors before
                    for (int i = 0; i < index; i++)
                    {
                        // The timeDiffAbsolute values stored by SetTimeDiff step back from one
                        // entry to the next, so the entry at index lies the sum of all earlier
                        // steps behind entry 0. With now at 12:00, a 720-minute distance, Offset 0
                        // and entry 0 holding 30, entry 1 gets 23:30 of the previous day.
                        long j = errorData.ElementAt(i).timeDiffAbsolute;
                        if (j > 120)
                        {
                            // Stored values above 120 are converted with the same hour scale, (j −
                            // 118) × 60 minutes.
                            j = (j - (120 - 2)) * 60;
                        }
                        aktuelleZeit = aktuelleZeit.AddMinutes(-j);
                    }

                    // The MMM month abbreviation follows the current culture.
                    errorData.ElementAt(index).TimeAbsolut = aktuelleZeit.ToString("yyyy-MMM-dd HH:mm:ss");
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetTimeAbsolut", ex);
            }
        }


        /// <summary>
        /// Sets the absolut time of the specific error message.
        /// </summary>
        /// <param name="index">Index of the error message within the collection</param>
        /// <param name="zeit">The value of the time difference in minutes.</param>
        /// <param name="errorData">The collection in which the specific error message is saved.</param>
        /// <param name="GeräteIndex">index of the device</param>
        public void SetTimeAbsolut_future(int index, int zeit, ObservableCollection<DAOError> errorData, int GeräteIndex)
        {
            try
            {
                // Uses the same null check as SetTimeAbsolut, but here register 72 is not checked
                // for validity.
                bool letztenFehlerErmitteln = true;
                for (int i = 0; i < index; i++)
                {
                    if (errorData.ElementAt(i) == null)
                    {
                        letztenFehlerErmitteln = false;
                    }
                }

                if (letztenFehlerErmitteln)
                {
                    DateTime aktuelleZeit = DateTime.Now;
                    //calculate difference by 16bit time
                    long i72v2 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(72).GetValue2();
                    // Uses the linear minute count of GetTimeLastError_future: low + 65535 × high.
                    long i73v1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(72).GetValue1() + 65535 * i72v2;
                    aktuelleZeit = aktuelleZeit.AddMinutes(
                        -i73v1); //16bit time distance of the last error from now
                    aktuelleZeit = aktuelleZeit.AddMinutes(
                        -Offset); //time offset (calculated at app start)

                    //subtract each time dif of errors before
                    for (int i = 0; i < index; i++)
                    {
                        // Earlier distances are subtracted as plain minutes, with no hour scale
                        // applied.
                        long j = errorData.ElementAt(i).timeDiffAbsolute;
                        aktuelleZeit = aktuelleZeit.AddMinutes(-j);
                    }

                    errorData.ElementAt(index).TimeAbsolut = aktuelleZeit.ToString("yyyy-MMM-dd HH:mm:ss");
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetTimeAbsolut_future", ex);
            }
        }

        /// <summary>
        /// Sets the TimeDiff property of the error object according to the description in the ZDS.
        /// </summary>
        /// <param name="e">Error object</param>
        /// <param name="zeit">zeit</param>
        public void SetTimeDiff(DAOError e, int zeit)
        {
            try
            {
                // The raw value is stored before any check, even for code "0" and for -1, so
                // SetTimeAbsolut can later step back through earlier entries.
                e.timeDiffAbsolute = zeit;
                string gt = "  ";// Greater sign

                if (e.ErrorCode != "0")
                {
                    // These codes get a "> " prefix; every other code gets two spaces.
                    if (e.ErrorCode == "1" || e.ErrorCode == "15" || e.ErrorCode == "16" || e.ErrorCode == "33" || e.ErrorCode == "39" || e.ErrorCode == "43" || e.ErrorCode == "250")
                    {
                        gt = "> ";
                    }
                    else
                    {
                        gt = "  ";
                    }

                    // For -1, TimeDiff keeps whatever it held before.
                    if (zeit != -1)
                    {
                        // Up to 120 the value counts minutes, shown as hours:minutes with a 0
                        // always placed before the hour: 75 gives "01:15", 5 gives "00:05" and 120
                        // gives "02:00".
                        if (zeit <= 120)
                        {
                            int h = zeit / 60;  //Stunden
                            int m = zeit - h * 60;
                            if (m < 10)
                                e.TimeDiff = gt + '0' + h.ToString() + ":0" + m.ToString() + GetLocalizedString("e_Hour");
                            else
                                e.TimeDiff = gt + '0' + h.ToString() + ":" + m.ToString() + GetLocalizedString("e_Hour");
                        }
                        else if (zeit > 120 && zeit < 238)
                        {
                            // From 121 to 237 the value counts whole hours offset by 118: 121
                            // gives "03:00" and 200 gives "82:00".
                            zeit -= 118;
                            if (zeit <= 9)
                            {
                                e.TimeDiff = gt + '0' + zeit.ToString() + ":00" + GetLocalizedString("e_Hour");
                            }
                            else
                            {
                                e.TimeDiff = gt + zeit.ToString() + ":00" + GetLocalizedString("e_Hour");
                            }
                        }
                        else
                        {
                            // From 238 upward the text is fixed at "> 120:00" and always carries
                            // ">", whatever the error code.
                            e.TimeDiff = "> 120:00" + GetLocalizedString("e_Hour");
                        }


                    }
                }
                else
                {
                    // Code "0" clears the text.
                    e.TimeDiff = "";
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetTimeDiff", ex);
            }
        }

        /// <summary>
        /// Sets the TimeDiff property of the error object according to the description in the Datenlieferung Zusatz ZDS.
        /// </summary>
        public void SetTimeDiff_future(DAOError e, int zeit)
        {
            try
            {
                // As in SetTimeDiff, the raw value is stored first so SetTimeAbsolut_future can
                // subtract it for later entries.
                e.timeDiffAbsolute = zeit;
                string matrix_time = "";
                string gt = "  ";
                string time_day_string = "";
                string time_hour_String = "";
                string time_minute_string = "";
                // Code "0" clears both TimeDiff and Greater_sign. Otherwise the prefix goes into
                // Greater_sign and not into the time text.
                if (e.ErrorCode != "0")
                {
                    if (e.ErrorCode == "1" || e.ErrorCode == "15" || e.ErrorCode == "16" || e.ErrorCode == "33" || e.ErrorCode == "39" || e.ErrorCode == "43" || e.ErrorCode == "250")
                    {
                        gt = "> ";
                    }

                    long i;
                    long zeit_temp = zeit;
                    // Linear minutes are split into "Dd HH:MM". Days from 1 to 9 are padded to two
                    // digits and less than a full day shows "0d", so 1500 gives "01d 01:00" and 45
                    // gives "0d 00:45".
                    if (zeit_temp >= 1440)
                    {
                        i = zeit_temp / 1440;
                        if (i < 10)
                        {
                            time_day_string = "0" + Convert.ToString(i) + "d";
                        }
                        else
                        {
                            time_day_string = Convert.ToString(i) + "d";
                        }
                        zeit_temp -= i * 1440;
                    }
                    else
                    {
                        time_day_string = "0d";
                    }

                    if (zeit_temp >= 60)
                    {
                        i = zeit_temp / 60;
                        if (i < 10)
                        {
                            time_hour_String = "0" + Convert.ToString(i);
                        }
                        else
                        {
                            time_hour_String = Convert.ToString(i);
                        }
                        zeit_temp -= i * 60;
                    }
                    else
                    {
                        time_hour_String = "00";
                    }

                    // Minutes below 10 get a leading zero.
                    if (zeit_temp < 10)
                    {
                        time_minute_string = "0" + Convert.ToString(zeit_temp);
                    }
                    else if (zeit_temp == 0)
                    {
                        time_minute_string = "00";
                    }
                    else
                    {
                        time_minute_string = Convert.ToString(zeit_temp);
                    }

                    matrix_time = matrix_time + time_day_string + " " + time_hour_String + ":" + time_minute_string;

                    e.Greater_sign = gt;
                    e.TimeDiff = matrix_time;
                }
                else
                {
                    e.TimeDiff = "";
                    e.Greater_sign = "";
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetTimeDiff_future", ex);
            }
        }

        /// <summary>
        /// Refreshes the LED-elements saved in the CollectLEDValues tab in the data base by the device response (value).
        /// </summary>
        /// <param name="GeräteIndex">index of the device</param>
        /// <param name="info">Saves a wert answer telegram information of one single response telegram.</param>
        /// <param name="w">Saves a wert answer of one single response telegram.</param>
        public void RefreshCollectLEDValues(int GeräteIndex , TelegrammInfo info, DAODisplayValue w)
        {
            try
            {
                // Searches the device's pages for the first LED display value whose own telegram
                // ID equals info.Seite_ID, sets its Wert from GetCollectModulState, then stops.
                // Any later match, on the same page or another, stays unchanged.
                foreach (DAOPage p in daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAOPages)
                {
                    bool b = false;
                    foreach (DAODisplayValue v in p.werte)
                    {
                        if (v.anzeigeTyp == 1) //LED
                        {
                            // Each LED value's telegram is looked up in the diagnostic database by
                            // the value's id.
                            TelegrammInfo zuTelegramm = diagnosticDB.GetTelegrammInfoZuID(v.id);
                            if (zuTelegramm.Tel_ID == info.Seite_ID)
                            {
                                v.Wert = GetCollectModulState(GeräteIndex, zuTelegramm);
                                b = true;
                                break;
                            }
                        }
                    }
                    // The flag carries the inner break out to the page loop.
                    if (b)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".RefreshCollectLEDValues", ex);
            }
        }

        /// <summary>
        /// Provides the overall time of the device operation.
        /// </summary>
        /// <param name="GeräteIndex">index of the device</param>
        /// <param name="TelegrammBlock">The block of the diagnostic data.</param>
        /// <returns></returns>
        public string GetOperatingTime(int GeräteIndex, int TelegrammBlock)
        {
            string gesOperatingTime_string = "--";
            try
            {
                // Reads three consecutive registers, starting at TelegrammBlock, and adds them
                // together.
                long i1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock).GetValue();    //low value
                long i2 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 1).GetValue();  //high value
                long i3 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 2).GetValue();  //high value
                // A missing second or third register counts as 0, so only a missing first register
                // leaves the result at "--".
                if (i2 == long.MaxValue)
                {
                    i2 = 0;
                }
                if (i3 == long.MaxValue)
                {
                    i3 = 0;
                }

                if (i1 != long.MaxValue && i2 != long.MaxValue && i3 != long.MaxValue)
                {
                    // Each count is multiplied by 10 to give minutes. Registers 5, 10 and 0 give
                    // 150 minutes, shown as "2:30" with the hour label; below 60 minutes, the
                    // plain minute count is shown.
                    long overallOperatingTime = (i1 + i2 + i3) * 10;
                    if (overallOperatingTime < 60)
                    {
                        gesOperatingTime_string = overallOperatingTime.ToString() + " " + GetLocalizedString("e_Minute");
                    }
                    else
                    {
                        gesOperatingTime_string = (overallOperatingTime / 60).ToString() + ":" + string.Format("{0:00}", overallOperatingTime % 60) + " " + GetLocalizedString("e_Hour");
                    }
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetOperatingTime", ex);
            }
            return gesOperatingTime_string;
        }

        /// <summary>
        /// Provides the text and alignment of the IAM sbootup column element in the Service tab.
        /// </summary>
        /// <param name="GeräteIndex">index of the device</param>
        /// <param name="TelegrammBlock">The block of the diagnostic data.</param>
        /// <returns></returns>
        public string GetNormalOperatingTime(int GeräteIndex, int TelegrammBlock)
        {
            string gesOperatingTime_string = "--";
            try
            {
                // Reads four consecutive registers; the first and fourth are added and the second
                // and third subtracted.
                long i1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock).GetValue();    //low value
                long i2 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 1).GetValue();  //high value
                long i3 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 2).GetValue();  //high value
                long i4 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 3).GetValue();  //high value
                // Missing registers two to four count as 0; a missing first register leaves "--".
                if (i2 == long.MaxValue)
                {
                    i2 = 0;
                }
                if (i3 == long.MaxValue)
                {
                    i3 = 0;
                }
                if (i4 == long.MaxValue)
                {
                    i4 = 0;
                }

                if (i1 != long.MaxValue && i2 != long.MaxValue && i3 != long.MaxValue && i4 != long.MaxValue)
                {
                    // Registers 20, 3, 2 and 1 give (20 + 1 − 3 − 2) × 10 = 160 minutes, shown as
                    // "2:40"; the display rules match GetOperatingTime.
                    long overallOperatingTime = (i1 + i4 - i2 - i3) * 10;
                    if (overallOperatingTime < 60)
                    {
                        gesOperatingTime_string = overallOperatingTime.ToString() + " " + GetLocalizedString("e_Minute");
                    }
                    else
                    {
                        gesOperatingTime_string = (overallOperatingTime / 60).ToString() + ":" + string.Format("{0:00}", overallOperatingTime % 60) + " " + GetLocalizedString("e_Hour");
                    }
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetOperatingTime", ex);
            }
            return gesOperatingTime_string;
        }

        /// <summary>
        /// Provides the relative amount of the excess run according to the description of IAM sbootup column element in the Service tab.
        /// </summary>
        /// <param name="GeräteIndex">index of the device</param>
        /// <param name="TelegrammBlock">The block of the diagnostic data.</param>
        /// <returns></returns>
        public string GetOperatingTimePercentageRate(int GeräteIndex, int TelegrammBlock)
        {
            string gesOperatingTime_string = "--";
            try
            {
                long i1 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock).GetValue();    //low value
                long i2 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 1).GetValue();  //high value
                long i3 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 2).GetValue();  //high value
                long i4 = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(TelegrammBlock + 3).GetValue();  //high value
                // Only the second and third registers default to 0 when missing; a missing first
                // or fourth register leaves "--".
                if (i2 == long.MaxValue)
                {
                    i2 = 0;
                }
                if (i3 == long.MaxValue)
                {
                    i3 = 0;
                }

                if (i1 != long.MaxValue && i2 != long.MaxValue && i3 != long.MaxValue && i4 != long.MaxValue)
                {
                    // The share is the sum of the first three registers against the sum of all
                    // four: 30, 10, 10 and 50 give a part of 50 and a total of 100.
                    // Helpers.GetPercent computes the value, and "F1" formats it with one decimal
                    // in the current culture.
                    int overallOperatingTime = (int)(i1 + i2 + i3 + i4);
                    gesOperatingTime_string = Helpers.GetPercent((int)i1 + (int)i2 + (int)i3, overallOperatingTime).ToString("F1");
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetOperatingTimePercentageRate", ex);
            }
            return gesOperatingTime_string;
        }

        /// <summary>
        /// Returns the devices info object at the index without setting levels.
        /// </summary>
        /// <param name="GeräteIndex">index of the device</param>
        /// <returns></returns>
        public DAODeviceSimpleNew GetDAOGeraetSimpleAtIndex(int GeräteIndex)
        {
            DAODeviceSimpleNew device = null;

            try
            {
                // Indexes at or beyond the device count return null without reaching daoFactory:
                // with two devices, index 2 gives 3 > 2 and returns null, while index 1 passes.
                if (GeräteIndex + 1 > daoFactory.GetDAOGeraeteAnzahl())
                {
                    return null;
                }
                device = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetDAOGeraetSimpleAtIndex", ex);
            }
            return device;
        }
    }
}
