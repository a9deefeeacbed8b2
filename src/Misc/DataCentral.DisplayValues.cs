/*
 * Turns one raw reading into the text shown for it, choosing the format from a display type ID.
 * GetDisplayValue switches on that type: plain and scaled numbers are formatted from wxValue, some
 * types map set values to placeholders such as "^^", "--" or "<<", and others read diagnostic
 * registers or page entries of the active or a looked-up device through daoFactory. Types with no
 * text return an empty string, and unknown IDs are logged before doing the same. The static fields
 * keep state shared by every DataCentral instance, and FileExplorerHelper bundles a file name and
 * path with an in-memory stream.
 */
using System;
using System.IO;
using System.Linq;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.DAO;
using SQLite;
using XamarinDatalayerPCL.Misc;
using ICSharpCode.SharpZipLib.Zip;
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.Misc
{
    public partial class DataCentral
    {
        private static int old_DPID = 0;
        private static string logString = "";
        public static bool isLogAktiv = false;
        public static int accessLevel = 0;
        public static int appVariante = 0;
        /// <summary>
        /// Returns the display text for one value: AnzeigeTypID picks the format, wxValue is the
        /// raw reading, DP_ID identifies a device for the firmware lookup and Tel_ID picks the
        /// telegram block for page lookups and operating-time helpers. Any type that sets nothing
        /// returns "".
        /// </summary>
        private string GetDisplayValue(int AnzeigeTypID, int wxValue, int DP_ID, int Tel_ID)
        {
            string wert = "";

            Int64 tvalue1 = 0, tvalue2 = 0, e;

            // Casting an int to an enum does not check it, so an ID with no named member reaches
            // the default branch and is logged.
            Enums.EnumDisplayTyp enumDpTyp = (Enums.EnumDisplayTyp)AnzeigeTypID;

            switch (enumDpTyp)
            {
                case Enums.EnumDisplayTyp.Wert:
                case Enums.EnumDisplayTyp.Fehlerzaehler:
                case Enums.EnumDisplayTyp.Warnungszaehler:
                case Enums.EnumDisplayTyp.Meldungszaehler:
                case Enums.EnumDisplayTyp.LockOutzaehler:
                case Enums.EnumDisplayTyp.ZeitWert:
                case Enums.EnumDisplayTyp.Zählerwert:

                    // Raw integer text, except that 0x9999 is shown as "^^"; for example 250 gives
                    // "250".
                    if (wxValue == 0x9999)
                        wert = "^^";
                    else
                        wert = wxValue.ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Sonder:
                case Enums.EnumDisplayTyp.Wert_Sonder_p904:

                    // Same as the plain value, plus two fixed mappings checked after 0x9999: 0
                    // gives "--" and 1 gives "0", so a raw 1 never shows as "1".
                    if (wxValue == 0x9999)
                        wert = "^^";
                    else if (wxValue == 0)
                        wert = "--";
                    else if (wxValue == 1)
                        wert = "0";
                    else
                        wert = wxValue.ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Frequenz:
                    // Extends the Wert_Sonder mapping with 2 shown as "<<"; only 3 and up, other
                    // than 0x9999, print as numbers.
                    if (wxValue == 0x9999)
                        wert = "^^";
                    else if (wxValue == 0)
                        wert = "--";
                    else if (wxValue == 1)
                        wert = "0";
                    else if (wxValue == 2)
                        wert = "<<";
                    else
                        wert = wxValue.ToString();
                    break;

                case Enums.EnumDisplayTyp.Wiedereinschaltverzögerung:
                    // 65535 and 65534 become localized status words; any other value is seconds
                    // with the localized unit appended, e.g. 30 gives "30 " plus the seconds text.
                    if (wxValue == 65535)
                        wert = GetLocalizedString("b_Locked");
                    else if (wxValue == 65534)
                        wert = GetLocalizedString("b_Unbestimmt");
                    else
                        wert = wxValue.ToString() + " " + GetLocalizedString("e_Sekunde");
                    break;

                case Enums.EnumDisplayTyp.ZeitSeitLetztemFehler_kont:
                    // Both time-since-last-error types pass the two values of diagnostic register
                    // 72 to a helper: value1 as the first argument and value2 as the second. The
                    // _kont type uses the _future helper.
                    e = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue2();
                    tvalue1 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue1();
                    wert = GetTimeLastError_future(tvalue1, e);
                    break;

                case Enums.EnumDisplayTyp.ZeitSeitLetztemFehler:
                    e = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue2();
                    tvalue1 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue1();
                    wert = GetTimeLastError(tvalue1, e);
                    break;

                case Enums.EnumDisplayTyp.Modulstatus:
                    // The module state text comes entirely from GetModulstate; this switch adds no
                    // placeholder handling.
                    wert = GetModulstate(wxValue);
                    break;

                case Enums.EnumDisplayTyp.Berechnung3:
                    // Shown only when value2 of register 214 is 1 or 2 and wxValue is not 0x7fff.
                    // The reading is offset by 32768 and divided by 100, e.g. 33018 gives 250 /
                    // 100.0 = "2.50".
                    tvalue1 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue2();
                    if (wxValue == 0x7fff || tvalue1 < 1 || tvalue1 > 2)
                        wert = "--";
                    else
                        wert = String.Format("{0:0.00}", (wxValue - 32768) / 100.0);
                    break;

                case Enums.EnumDisplayTyp.Berechnung4:
                    tvalue1 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue1();
                    tvalue2 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue1();
                    e = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue2();

                    // Any of the three register values equal to Int64.MaxValue yields "--".
                    if (tvalue1 == 0x7fffffffffffffff || tvalue2 == 0x7fffffffffffffff || e == 0x7fffffffffffffff)
                        wert = "--";
                    else
                    {
                        // All operands are Int64, so the division by (200 - tvalue1) truncates
                        // before the final / 10.0. Example: wxValue 100, tvalue1 0, tvalue2 5000,
                        // e 6000 gives 100 * 1000 / 200 = 500, plus 5000 minus 5000 = 500, shown
                        // as "50".
                        wert = ((((wxValue - tvalue1) * (e - tvalue2)) / (200 - tvalue1) + tvalue2 - 5000) / 10.0).ToString();
                    }
                    break;

                case Enums.EnumDisplayTyp.Berechnung5:
                    // Unlike the earlier calculations, this reads register 208 of the device at
                    // GetActualDevice(). Its low nibble must be 1 or 2 before the value, offset by
                    // 32768 and divided by 100, is shown with one decimal; e.g. 32918 gives "1.5".
                    e = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                    if (e > 0 && e < 3)
                        wert = String.Format("{0:0.0}", (wxValue - 32768) / 100.0);
                    else
                        wert = "--";
                    break;

                case Enums.EnumDisplayTyp.Berechnung6:
                    // Same conversion as Berechnung5, gated on the high nibble of register 208
                    // instead of the low one.
                    e = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble1();
                    if (e > 0 && e < 3)
                        wert = String.Format("{0:0.0}", (wxValue - 32768) / 100.0);
                    else
                        wert = "--";
                    break;

                case Enums.EnumDisplayTyp.Berechnung7:
                    // Stricter than Berechnung5: only a low nibble of exactly 2 shows the value,
                    // and 1 gives "--".
                    e = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                    if (e == 2)
                        wert = String.Format("{0:0.0}", (wxValue - 32768) / 100.0);
                    else
                        wert = "--";
                    break;

                case Enums.EnumDisplayTyp.Betriebszeitquote:
                    wxValue = 0;
                    // The text comes from a helper given the current device index and Tel_ID;
                    // wxValue plays no part.
                    wert = GetOperatingTimePercentageRate(GetActualDevice(), Tel_ID);
                    break;

                case Enums.EnumDisplayTyp.Betriebszeit:
                    wxValue = 0;
                    wert = GetOperatingTime(GetActualDevice(), Tel_ID);
                    break;

                case Enums.EnumDisplayTyp.BetriebszeitNormal:
                    wxValue = 0;
                    wert = GetNormalOperatingTime(GetActualDevice(), Tel_ID);
                    break;

                case Enums.EnumDisplayTyp.Netzspannung:
                    // Only 0 selects "115"; every other raw value, including placeholders, shows
                    // "230".
                    if (wxValue == 0)
                        wert = "115";
                    else
                        wert = "230";
                    break;

                case Enums.EnumDisplayTyp.Wert1NKS:
                    if (wxValue == 0x9999)
                        wert = "^^";
                    else
                    {
                        // One decimal place by dividing by 10, e.g. 123 gives "12.3".
                        // double.ToString uses the current culture's decimal separator.
                        wert = (wxValue / 10.0).ToString();
                    }
                    break;

                case Enums.EnumDisplayTyp.Wert1NKS_Sonder:
                    // 0 is checked before 0x9999 and shows "--"; otherwise the formatting matches
                    // Wert1NKS.
                    if (wxValue == 0)
                        wert = "--";
                    else if (wxValue == 0x9999)
                        wert = "^^";
                    else
                    {
                        wert = (wxValue / 10.0).ToString();
                    }
                    break;

                case Enums.EnumDisplayTyp.Wert2NKS:
                    // Reinterprets the value as a signed 16-bit number: anything above 0x7fff has
                    // 65536 subtracted, e.g. 65535 becomes -1 and shows "-0.01", while 0x7fff
                    // stays 327.67.
                    if (wxValue > 0x7fff)
                    {
                        wxValue = wxValue - 0xffff - 1;
                    }
                    wert = (wxValue / 100.0).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert3NKS:
                    // Three implied decimals, e.g. 1234 gives "1.234"; no placeholder values are
                    // mapped here.
                    wert = (wxValue / 1000.0).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul0_25:

                    wert = (wxValue * 0.25).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul4:

                    wert = (wxValue * 4).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul10:

                    wert = (wxValue * 10).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Div50:
                    // Integer division truncates, e.g. 149 / 50 gives "2".
                    wert = (wxValue / 50).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Div60_Zeit:
                    // Minutes become h:mm with a zero-padded minute, e.g. 125 gives 2 hours and 5
                    // minutes, shown as "2:05".
                    int hour = wxValue / 60;
                    int min = wxValue - (hour * 60);
                    wert = hour.ToString();
                    wert += ":";
                    if (min < 10)
                        wert += "0";
                    wert += min.ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul60:

                    wert = (wxValue * 60).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul600:

                    // The raw value times 10 is treated as minutes. Under 60 it shows minutes,
                    // e.g. 5 gives "50" plus the minute unit; otherwise h:mm plus the hour unit,
                    // e.g. 7 gives 70 and "1:10".
                    tvalue1 = wxValue * 10;
                    if (tvalue1 < 60)
                        wert = tvalue1.ToString() + " " + GetLocalizedString("e_Minute");
                    else
                        wert = (tvalue1 / 60).ToString() + ":" + String.Format("{0:00}", tvalue1 % 60) + " " + GetLocalizedString("e_Hour");
                    break;

                case Enums.EnumDisplayTyp.Wert_Mul3600:

                    wert = (wxValue * 3600).ToString();
                    break;

                case Enums.EnumDisplayTyp.Wert_Div3600:

                    // Integer division drops partial hours, e.g. 7199 gives "1".
                    wert = (wxValue / 3600).ToString();
                    break;


                case Enums.EnumDisplayTyp.DeviceInfo_PEFile:

                    // Ignores wxValue and reads the PE file number of the active device.
                    wert = daoFactory.GetAktivesDAOGeraetSimple().dAODevice.PE_Filenummer;

                    break;

                case Enums.EnumDisplayTyp.Datum_Ereignisspeicher:

                    // Zero shows "--". Otherwise the value is seconds added to 1970-01-01 with no
                    // time zone conversion, e.g. 86400 gives "1970-Jan-02 00:00:00"; MMM month
                    // names follow the current culture.
                    if (wxValue != 0)
                    {
                        DateTime unixbase = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified);
                        DateTime dateTime = unixbase.AddSeconds(wxValue);
                        wert = dateTime.ToString("yyyy-MMM-dd HH:mm:ss");
                    }
                    else
                        wert = "--";
                    break;

                case Enums.EnumDisplayTyp.SeriennummerSE:

                    // Searches every page of the active device for the first entry in Tel_ID's
                    // telegram block. The inner break leaves only the foreach, so the first value
                    // other than "--" wins. If every match is "--" the result is "--", and with no
                    // match it stays "".
                    foreach (var page in GetActiveDAODeviceSimple().dAOPages)
                    {
                        var item = page.werte.FirstOrDefault(d => d.TelegrammBlock == Tel_ID);
                        if (item != null)
                        {
                            wert = item.Wert;
                            if (wert != "--")
                                break;
                        }
                    }

                    break;

                case Enums.EnumDisplayTyp.DevInfoFirmwareVersion:

                    int deviceIndex;

                    // Unlike SeriennummerSE, the device is looked up from DP_ID rather than taken
                    // from the active device, and then its pages are searched the same way.
                    deviceIndex = GetDeviceIndexWithID(DP_ID);

                    foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(deviceIndex).dAOPages)
                    {
                        var item = page.werte.FirstOrDefault(d => d.TelegrammBlock == Tel_ID);
                        if (item != null)
                        {
                            wert = item.Wert;
                            if (wert != "--")
                                break;
                        }
                    }

                    break;

                case Enums.EnumDisplayTyp.DP_ID:
                    wert = DP_ID.ToString();
                    break;

                case Enums.EnumDisplayTyp.StatusVerweis:
                case Enums.EnumDisplayTyp.Ueberschrift:
                case Enums.EnumDisplayTyp.Button:
                case Enums.EnumDisplayTyp.Allgemein:
                case Enums.EnumDisplayTyp.Berechnung1:
                case Enums.EnumDisplayTyp.Berechnung2:
                case Enums.EnumDisplayTyp.Diagramm1:
                case Enums.EnumDisplayTyp.Diagramm2:
                case Enums.EnumDisplayTyp.Diagramm3:
                case Enums.EnumDisplayTyp.Fehlerspeicher:
                case Enums.EnumDisplayTyp.InterneUhrzeit:
                case Enums.EnumDisplayTyp.StatusRUN:
                case Enums.EnumDisplayTyp.StatusInput:
                case Enums.EnumDisplayTyp.StatusNetz:
                case Enums.EnumDisplayTyp.StatusOelspiegel:
                case Enums.EnumDisplayTyp.StatusVentil:
                case Enums.EnumDisplayTyp.Leerzeile:
                case Enums.EnumDisplayTyp.TemperaturSensor:
                case Enums.EnumDisplayTyp.LeckageSensor:
                case Enums.EnumDisplayTyp.Diagramm4:
                case Enums.EnumDisplayTyp.Verweis:
                case Enums.EnumDisplayTyp.StatusInput2:
                case Enums.EnumDisplayTyp.StatusInput3:
                case Enums.EnumDisplayTyp.StatusInput4:
                case Enums.EnumDisplayTyp.StatusNetzüberwachung:
                case Enums.EnumDisplayTyp.Diagramm5:
                case Enums.EnumDisplayTyp.StatusDifferenzdruck:
                case Enums.EnumDisplayTyp.Ueberschrift2:
                case Enums.EnumDisplayTyp.Parameterliste:
                case Enums.EnumDisplayTyp.Kunde:
                case Enums.EnumDisplayTyp.Standort:
                case Enums.EnumDisplayTyp.Anlage:
                case Enums.EnumDisplayTyp.Bezeichnung:
                case Enums.EnumDisplayTyp.FirmwareVersion:
                case Enums.EnumDisplayTyp.Diagramm6:
                case Enums.EnumDisplayTyp.Status_aus_ein:
                case Enums.EnumDisplayTyp.Status_Fehler:
                case Enums.EnumDisplayTyp.ParaAufzaehlung:
                case Enums.EnumDisplayTyp.TempSensorUY:
                case Enums.EnumDisplayTyp.Fehlerspeicher_kont:
                case Enums.EnumDisplayTyp.Diagramm3_1min:
                case Enums.EnumDisplayTyp.Multiselektion:
                case Enums.EnumDisplayTyp.RentadexArtikelNummer:
                case Enums.EnumDisplayTyp.unsichtbar:
                case Enums.EnumDisplayTyp.Firmwarenummer:
                case Enums.EnumDisplayTyp.Firmwarebuildnummer:
                case Enums.EnumDisplayTyp.StatusOelniveau:
                case Enums.EnumDisplayTyp.StatusUniversell:
                case Enums.EnumDisplayTyp.StatusReset:
                case Enums.EnumDisplayTyp.StatusAnalogkanal:
                case Enums.EnumDisplayTyp.StatusAnalogkanal_Inv:
                case Enums.EnumDisplayTyp.PieDiagrammUniversell:
                case Enums.EnumDisplayTyp.ColumnDiagrammUniversell:
                // These types get no value text here and return the empty string.
                case Enums.EnumDisplayTyp.Schalteingang_Sonder_906:
                    // Ignore these display types, return empty string
                    break;

                default:

                    // Unknown type IDs are logged with the numeric ID and return "".
                    INTError.InfoEintragen(TAG + ".getWertAusTelegramm switch " + AnzeigeTypID.ToString());

                    break;
            }

            return wert;
        }                

        private static bool isPSI = false;

    }

    /// <summary>
    /// Bundles a file name and path with an in-memory stream; each instance starts with its own
    /// empty MemoryStream.
    /// </summary>
    public class FileExplorerHelper
    {
        public String FileName;
        public String Path;
        public MemoryStream stream = new MemoryStream();
    }

}
