/*
 * Turns raw diagnostic register values of a device into display results: status icon file names,
 * scaled log values and temperature strings. GetCollectModulState walks every telegram entry on
 * the page of a given telegram and folds each entry's icon into the most severe one.
 * CalculateValueForLog takes a value already read for a log entry and rescales or reinterprets it
 * by display type, sometimes reading other registers or live parameters. GetTempPTCplus maps a
 * sensor reading through a cubic polynomial and hands the whole degrees to TemperatureOutput,
 * which applies the global Fahrenheit flag and writes the unit into the display value. Each public
 * method logs exceptions through INTError and returns whatever result it had reached.
 */
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.DAO;

namespace XamarinDatalayerPCL.Misc;

public partial class DataCentral
{
    #region CollectModulstates
    /// <summary>
    /// Returns the icon for a whole module page. It reads a value for each telegram entry that
    /// shares the page of info.Tel_ID, maps the value to an icon by the entry's display type, and
    /// keeps the most severe icon seen so far. It returns null when the page has no entries or none
    /// has a handled display type.
    /// </summary>
    public string GetCollectModulState(int GeräteIndex, TelegrammInfo info)
    {
        // Stays null until an entry with a handled display type produces an icon, and is then only
        // ever replaced by a more severe icon.
        string erg = null;
        try
        {
            var TelegrammInfosZuSeite = diagnosticDB.GetTelegrammInfoZuSeite(info.Tel_ID);
            foreach (var telegrammInfo in TelegrammInfosZuSeite)
            {
                // Reset for each entry, so an entry whose display type matches no branch below
                // leaves it null and does not change the aggregate.
                string erg1 = null;
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.Zustand)
                {
                    //für diesen Tel_ID kann es mehrere Rohdaten geben,...
                    //...gemäß Status-Busmaster-Tabelle oder Selektiv_Relais-r918-Wert
                    int wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                    // Bit 0 must be set and the value must be non-negative, otherwise grey. The
                    // error bits are then tested in the order 3, 4, 2, 1, so the first set bit
                    // wins. For example, 13 (bits 0, 2 and 3) gives the flashing red icon, 5 (bits
                    // 0 and 2) gives red, and 1 gives green.
                    if (Helpers.GetBitStatus(wert, 0) && wert >= 0)
                    {
                        erg1 = "gruen.png";
                        if (Helpers.GetBitStatus(wert, 3)) erg1 = "rot_blinkend.png";
                        else if (Helpers.GetBitStatus(wert, 4)) erg1 = "dunkelrot.png";
                        else if (Helpers.GetBitStatus(wert, 2)) erg1 = "rot.png";
                        else if (Helpers.GetBitStatus(wert, 1)) erg1 = "gelb.png";
                    }
                    else erg1 = "grau.png";
                }
                //OelspiegelKS
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.StatusOelspiegel)
                {
                    int wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                    //geändert für SK-ÖSp im Tandem-Modus. Anstatt 15 wird 7 als MITTE bewertet
                    //geändert r918-Wert wird von 1 und 4 als gelb bewertet
                    if (wert == 0) erg1 = "gruen.png";
                    else if (wert == 1 || wert == 4 || wert == 7) erg1 = "gelb.png";
                    else erg1 = "rot.png";
                }

                //Richtungsanzeige
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.DreiwegeventilHAKL724y9)
                {
                    // A read value of 0 shows red and any other value shows green. The propane
                    // valve branch below uses the same mapping.
                    if (GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val) == 0) erg1 = "rot.png";
                    else erg1 = "gruen.png";
                }

                //Propangasventil
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.PropangasVentilHAKL725y9)
                {
                    if (GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val) == 0) erg1 = "rot.png";
                    else erg1 = "gruen.png";
                }

                //SK 8520 / 3050
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.VorhandenEingeschaltet)
                {
                    // Here 0 means grey rather than red, so an absent or switched-off unit does
                    // not raise the page's severity.
                    if (GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val) == 0) erg1 = "grau.png";
                    else erg1 = "gruen.png";
                }

                //Statusanzeige aus StatusBusMaster-Tabelle
                if (telegrammInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.StatusBusmaster)
                {
                    int wert = 0;
                    // The selection list ID picks the mapping. IDs other than 11 to 14 leave erg1
                    // null, so the entry is ignored in the aggregate.
                    switch (telegrammInfo.Auswahlliste_ID)
                    {
                        case 11: //aus grau grün aus, ein grün ein
                            wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                            if (wert == 0) erg1 = "grau.png"; else erg1 = "gruen.png";
                            break;
                        case 12: //aus grau grün aus, ein (2|3|6) gelb ein(2|3|6) Error ELSE ok
                            wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                            // Case 12 uses the same mapping as the oil level branch: 0 is green,
                            // 1, 4 or 7 is yellow, and any other value is red.
                            if (wert == 0) erg1 = "gruen.png";
                            else if (wert == 1 || wert == 4 || wert == 7) erg1 = "gelb.png";
                            else erg1 = "rot.png";
                            break;
                        case 13: //aus rot grün aus, ein grün ein
                            wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                            if (wert == 0) erg1 = "rot.png"; else erg1 = "gruen.png";
                            break;
                        case 14: //Fehler ok
                            wert = GetIDTelegrammPart(GeräteIndex, telegrammInfo.Tel_ID, telegrammInfo.Tel_Val);
                            if (wert == 0) erg1 = "rot.png"; else erg1 = "gruen.png";
                            break;
                        default: break;
                    }
                }
                // Severity order from low to high is grey, green, yellow, red, flashing red, dark
                // red. The first non-null icon is taken as it is, and later icons only replace it
                // when they rank higher. A null first icon leaves erg null for the next entry to
                // set.
                if (erg == null) erg = erg1;
                else
                {
                    // Grey is replaced by any real icon. A later grey entry never lowers green or
                    // worse back to grey.
                    if (erg == "grau.png" && erg1 != "grau.png" && erg1 != null) erg = erg1;
                    else
                    {
                        // Each line allows only a step up in severity. Dark red is never replaced,
                        // and flashing red is replaced only by dark red.
                        if (erg == "gruen.png" && (erg1 == "dunkelrot.png" || erg1 == "rot.png" || erg1 == "rot_blinkend.png" || erg1 == "gelb.png")) erg = erg1;
                        else if (erg == "gelb.png" && (erg1 == "dunkelrot.png" || erg1 == "rot.png" || erg1 == "rot_blinkend.png")) erg = erg1;
                        else if (erg == "rot.png" && (erg1 == "dunkelrot.png" || erg1 == "rot_blinkend.png")) erg = erg1;
                        else if (erg == "rot_blinkend.png" && erg1 == "dunkelrot.png") erg = erg1;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception in the loop stops it. The icon aggregated from the entries handled
            // before the failure is still returned.
            INTError.ErrEintrag(TAG + ".GetCollectModulState", ex);
        }
        return erg;
    }

    /// <summary>
    /// Reads one part of the diagnostic register Tel_ID of device GeräteIndex. Tel_Val selects the
    /// part: the whole value, either register half, a bit group, a single bit or a nibble.
    /// </summary>
    private int GetTel_Val(int GeräteIndex, int Tel_ID, int Tel_Val)
    {
        // int.MaxValue is returned for EnumTel_Val.none, for an unhandled selector, and when a
        // register access throws.
        int wert = int.MaxValue;
        try
        {
            switch (Tel_Val)
            {
                case (int)EnumTel_Val.TelegrammVollst:
                    // The whole value and the two register halves are cast to int. Any bits above
                    // the int range are cut off by the cast.
                    wert = (int)daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetValue();
                    break;
                case (int)EnumTel_Val.R1:
                    wert = (int)daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetValue1();
                    break;
                case (int)EnumTel_Val.R2:
                    wert = (int)daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetValue2();
                    break;
                case (int)EnumTel_Val.HiByte_R2_4BitSt1:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get4BitStatus1(1);
                    break;
                case (int)EnumTel_Val.HiByte_R2_4BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get4BitStatus2(1);
                    break;
                case (int)EnumTel_Val.HiByte_R2_3BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get3BitStatus2(1);
                    break;
                case (int)EnumTel_Val.LoByte_LoHiNibbleR2_4BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get4BitStatus2(3);
                    break;
                case (int)EnumTel_Val.HiByte_LoHiNibbleR2_4BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get4BitStatus2(7);
                    break;
                case (int)EnumTel_Val.LoByte_HiLoNibbleR2_4BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get4BitStatus2(11);
                    break;
                case (int)EnumTel_Val.LoByte_R2_3BitSt2:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get3BitStatus2(8);
                    break;
                case (int)EnumTel_Val.LoByte_R1_3BitSt1:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).Get3BitStatus1(8);
                    break;
                case (int)EnumTel_Val.LoByte_R1_bit0:
                case (int)EnumTel_Val.LoByte_R1_bit1:
                case (int)EnumTel_Val.LoByte_R1_bit2:
                case (int)EnumTel_Val.LoByte_R1_bit3:
                case (int)EnumTel_Val.LoByte_R1_bit4:
                case (int)EnumTel_Val.LoByte_R1_bit5:
                case (int)EnumTel_Val.LoByte_R1_bit6:
                case (int)EnumTel_Val.LoByte_R1_bit7:
                case (int)EnumTel_Val.HiByte_R1_bit0:
                case (int)EnumTel_Val.HiByte_R1_bit1:
                case (int)EnumTel_Val.HiByte_R1_bit2:
                case (int)EnumTel_Val.HiByte_R1_bit3:
                case (int)EnumTel_Val.HiByte_R1_bit4:
                case (int)EnumTel_Val.HiByte_R1_bit5:
                case (int)EnumTel_Val.HiByte_R1_bit6:
                case (int)EnumTel_Val.HiByte_R1_bit7:
                    // All sixteen R1 bit selectors share one call. The argument is the selector
                    // value minus 100, so the enum values decide which bit GetBitStatus1 reads.
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetBitStatus1(Tel_Val - 100);
                    break;
                case (int)EnumTel_Val.LoByte_R2_bit0:
                case (int)EnumTel_Val.LoByte_R2_bit1:
                case (int)EnumTel_Val.LoByte_R2_bit2:
                case (int)EnumTel_Val.LoByte_R2_bit3:
                case (int)EnumTel_Val.LoByte_R2_bit4:
                case (int)EnumTel_Val.LoByte_R2_bit5:
                case (int)EnumTel_Val.LoByte_R2_bit6:
                case (int)EnumTel_Val.LoByte_R2_bit7:
                case (int)EnumTel_Val.HiByte_R2_bit0:
                case (int)EnumTel_Val.HiByte_R2_bit1:
                case (int)EnumTel_Val.HiByte_R2_bit2:
                case (int)EnumTel_Val.HiByte_R2_bit3:
                case (int)EnumTel_Val.HiByte_R2_bit4:
                case (int)EnumTel_Val.HiByte_R2_bit5:
                case (int)EnumTel_Val.HiByte_R2_bit6:
                case (int)EnumTel_Val.HiByte_R2_bit7:
                    // Same as the R1 bit cases, but for the second register half with an offset of
                    // 200.
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetBitStatus2(Tel_Val - 200);
                    break;
                case (int)EnumTel_Val.R1lo:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetLowNibble1();
                    break;
                case (int)EnumTel_Val.R1hi:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetHighNibble1();
                    break;
                case (int)EnumTel_Val.R2lo:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetLowNibble2();
                    break;
                case (int)EnumTel_Val.R2hi:
                    wert = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Tel_ID).GetHighNibble2();
                    break;
                // No read is made, so the int.MaxValue sentinel is returned without a log entry.
                case (int)EnumTel_Val.none:
                    break;
                // An unknown selector is only logged as missing, and the sentinel is returned.
                default: INTError.LogEintragen(TAG + ".GetTel_Val " + Tel_Val + " fehlt"); break;
            }
        }
        catch (Exception ex)
        {
            INTError.ErrEintrag(TAG + ".GetTel_Val", ex);
        }
        return wert;
    }
    #endregion

    #region CalculateValueForLog
    /// <summary>
    /// Converts the raw value wx into the number stored in the log for the display type of info. It
    /// returns double.MaxValue when a branch is reached but sets nothing, for example
    /// StatusUniversell with a null statusUniversell or an unlisted selection ID. On any exception
    /// it returns wx unchanged.
    /// </summary>
    public double CalculateValueForLog(int wx, LogInfo info)
    {
        double res = double.MaxValue;
        try
        {
            EnumDisplayTyp dTyp = (EnumDisplayTyp)info.Anzeigetyp_ID;
            switch (dTyp)
            {
                case EnumDisplayTyp.StatusUniversell:
                    // The field is only tested for null here. Its contents play no part in the
                    // result.
                    if (statusUniversell != null)
                    {
                        if (info.Auswahlliste_ID == 1) //auf der Seite auf 1 fixiert
                        {
                            // Each selection ID maps a boolean input to its own pair of codes: 1
                            // gives 2/3, 2 gives 4/5, 3 gives 6/7, 4 gives 8/9 and 12 gives 0/1.
                            // In each pair the higher code stands for a positive wx. StatusInput
                            // to StatusInput4 below use the same pairs.
                            if (wx > 0) res = 3;
                            else res = 2;
                        }
                        else if (info.Auswahlliste_ID == 2)
                        {
                            if (wx > 0) res = 5;
                            else res = 4;
                        }
                        else if (info.Auswahlliste_ID == 3)
                        {
                            if (wx > 0) res = 7;
                            else res = 6;
                        }
                        else if (info.Auswahlliste_ID == 4)
                        {
                            if (wx > 0) res = 9;
                            else res = 8;
                        }
                        else if (info.Auswahlliste_ID == 12) //auf der Seite auf 1 fixiert
                        {
                            if (wx > 0) res = 1;
                            else res = 0;
                        }
                    }
                    break;
                case EnumDisplayTyp.StatusInput:
                    if (wx > 0) res = 3;
                    else res = 2;
                    break;
                case EnumDisplayTyp.StatusInput2:
                    if (wx > 0) res = 5;
                    else res = 4;
                    break;
                case EnumDisplayTyp.StatusInput3:
                    if (wx > 0) res = 7;
                    else res = 6;
                    break;
                case EnumDisplayTyp.StatusInput4:
                    if (wx > 0) res = 9;
                    else res = 8;
                    break;
                case EnumDisplayTyp.Wert_Inv:
                    // Inverts a flag: 0 becomes 1, and any other value, including negatives,
                    // becomes 0.
                    if (wx == 0) res = 1; else res = 0;
                    break;
                case EnumDisplayTyp.StatusOelspiegel:
                    res = wx;
                    break;
                case EnumDisplayTyp.Wert1NKS:
                case EnumDisplayTyp.Wert1NKS_Sonder:
                    res = wx / 10d;
                    break;
                case EnumDisplayTyp.Wert2NKS:
                    // Reads a 16-bit two's complement value. For example, 65535 becomes -1 and so
                    // -0.01, and 32768 becomes -32768 and so -327.68.
                    if (wx > 32767) wx = wx - 65535 - 1;
                    res = wx / 100d;
                    break;
                case EnumDisplayTyp.Wert3NKS:
                    res = wx / 1000d;
                    break;
                case EnumDisplayTyp.Wert_Mul0_25:
                    res = wx * 0.25;
                    break;
                case EnumDisplayTyp.Wert_Mul4:
                    res = wx * 4; break;
                case EnumDisplayTyp.Wert_Mul10:
                    res = wx * 10;
                    break;
                case EnumDisplayTyp.Wert_Mul60:
                    res = wx * 60;
                    break;
                case EnumDisplayTyp.Wert_Mul600:
                    res = wx * 600;
                    break;
                case EnumDisplayTyp.Wert_Mul3600:
                    res = wx * 3600;
                    break;
                case EnumDisplayTyp.Wert_Div3600:
                    // This and the next two cases use integer division before the conversion to
                    // double, so the fraction is dropped. For example, 7199 / 3600 gives 1, not
                    // 1.9997.
                    res = wx / 3600;
                    break;
                case EnumDisplayTyp.Wert_Div50:
                    res = wx / 50;
                    break;
                case EnumDisplayTyp.Wert_Div60_Zeit:
                    res = wx / 60;
                    break;
                case EnumDisplayTyp.Berechnung3:
                    // The conversion applies only when register 214's second value is 1 or 2, and
                    // wx 32767 gives 0. Otherwise the value is wx minus a 32768 offset in
                    // hundredths, so 35268 gives 25.0 and 30000 gives -27.68.
                    long stellung3 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue2();
                    if (wx == 32767 || stellung3 < 1 || stellung3 > 2) res = 0;
                    else res = (wx - 32768) / 100d;
                    break;
                case EnumDisplayTyp.Berechnung4:
                    long stellung4 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue1();
                    long min4 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue1();
                    long max4 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue2();
                    // long.MaxValue in any of the three register values is treated as unreadable
                    // and gives 0.
                    if (stellung4 == long.MaxValue || min4 == long.MaxValue || max4 == long.MaxValue) res = 0;
                    else res = ((wx - stellung4) * (max4 - min4) / (200 - stellung4) + min4 - 5000) / 10d;
                    break;
                case EnumDisplayTyp.Berechnung5:
                    // Unlike Berechnung3 and Berechnung4, this case and the next two read the
                    // device returned by GetActualDevice() instead of the active raw data. They
                    // take a nibble of the PDMultifunk register as the setting.
                    long stellung5 = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                    if (stellung5 > 0 && stellung5 < 3) res = (wx - 32768) / 100d; else res = 0;
                    break;
                case EnumDisplayTyp.Berechnung6:
                    long stellung6 = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble1();
                    if (stellung6 > 0 && stellung6 < 3) res = (wx - 32768) / 100d; else res = 0;
                    break;
                case EnumDisplayTyp.Berechnung7:
                    // Only setting 2 converts the value. Setting 1, which Berechnung5 accepts,
                    // gives 0 here.
                    if (daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1() == 2)
                        res = (wx - 32768) / 100d;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_MotTempIn:
                    // Setting 1 or 2 gives a temperature with the 32768 offset, except that 32767
                    // gives 0. Setting 3 passes wx through. Settings above 3 turn wx into 0 or 1.
                    // Zero or negative settings give 0.
                    long im_stellung_mt = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue2();
                    if (im_stellung_mt > 0 && im_stellung_mt < 3)
                    {
                        if (wx == 32767 || im_stellung_mt < 1 || im_stellung_mt > 2) res = 0;
                        else res = (wx - 32768) / 100d;
                    }
                    else if (im_stellung_mt > 2 && im_stellung_mt < 4)
                        res = wx;
                    else if (im_stellung_mt > 3)
                        if (wx > 0) res = 1; else res = 0;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_MotTempIn_p904:
                    long im_stellung_mt2 = long.MaxValue;
                    // Takes the first live parameter with the p904 ID. The setting stays
                    // long.MaxValue when none exists. Convert.ToInt32 throws on non-numeric text,
                    // and the catch then returns wx.
                    foreach (DAOLiveParameter dAOLiveParameter in cC.LiveParameters)
                    {
                        if (dAOLiveParameter.ParameterID == (int)EnumParameterID.SK_IN_Settings) //p904:IN Settings
                        {
                            im_stellung_mt2 = Convert.ToInt32(dAOLiveParameter.Value);
                            break;
                        }
                    }
                    if (im_stellung_mt2 == (int)EnumPD_Inverter.MotTIn)
                    {
                        // Both temperature settings ignore wx and read the first value of register
                        // 50 with the 32768 offset. For example, 34768 gives 20.0.
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(50).GetValue1() - 32768) / 100d;
                    }
                    else if (im_stellung_mt2 == (int)EnumPD_Inverter.MotTInElectr)
                    {
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(50).GetValue1() - 32768) / 100d;
                    }
                    else if (im_stellung_mt2 >= (int)EnumPD_Inverter.MotThermoSwitch)
                    {
                        res = wx;
                    }
                    break;
                case EnumDisplayTyp.IM_MultiFunk_TempIn1_p674:
                    long im_stellung_tin1 = long.MaxValue;
                    foreach (DAOLiveParameter dAOLiveParameter in cC.LiveParameters)
                    {
                        if (dAOLiveParameter.ParameterID == (int)EnumParameterID.SK_AN_Settings) //p674:IN1 Settings
                        {
                            im_stellung_tin1 = Convert.ToInt32(dAOLiveParameter.Value);
                            break;
                        }
                    }
                    // Both temperature settings read the first value of register 51 instead of wx.
                    // Settings strictly between AN1_S1_TIn and AN2_Analog pass wx through.
                    // Anything else, including a missing parameter, gives 0.
                    if (im_stellung_tin1 == (int)EnumPD_Inverter.AN1_TIn)
                    {
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(51).GetValue1() - 32768) / 100d;
                    }
                    else if (im_stellung_tin1 == (int)EnumPD_Inverter.AN1_S1_TIn)
                    {
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(51).GetValue1() - 32768) / 100d;
                    }
                    else if (im_stellung_tin1 > (int)EnumPD_Inverter.AN1_S1_TIn && im_stellung_tin1 < (int)EnumPD_Inverter.AN2_Analog) res = wx;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_TempIn2:
                    // The setting is the high nibble of the first half of register 208. 1 or 2
                    // converts the offset temperature, 3 passes wx through, and other values give
                    // 0.
                    long im_stellung_tin2 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble1();
                    if (im_stellung_tin2 > 0 && im_stellung_tin2 < 3) res = (wx - 32768) / 100d;
                    else if (im_stellung_tin2 > 2 && im_stellung_tin2 < 4) res = wx;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_TempIn2_p690:
                    long im_stellung_tin2_2 = long.MaxValue;
                    foreach (DAOLiveParameter dAOLiveParameter in cC.LiveParameters)
                    {
                        if (dAOLiveParameter.ParameterID == (int)EnumParameterID.SK_AN_Settings2) //p690:IN2 Settings
                        {
                            im_stellung_tin2_2 = Convert.ToInt32(dAOLiveParameter.Value);
                            break;
                        }
                    }
                    // This case reads the second value of register 51, where the p674 case reads
                    // the first. It matches AN1_TIn and AN2_S2_TIn. Settings strictly between
                    // AN2_S2_TIn and AN2_S2_log pass wx through, and all others give 0.
                    if (im_stellung_tin2_2 == (int)EnumPD_Inverter.AN1_TIn)
                    {
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(51).GetValue2() - 32768) / 100d;
                    }
                    else if (im_stellung_tin2_2 == (int)EnumPD_Inverter.AN2_S2_TIn)
                    {
                        res = (daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(51).GetValue2() - 32768) / 100d;
                    }
                    else if (im_stellung_tin2_2 > (int)EnumPD_Inverter.AN2_S2_TIn && im_stellung_tin2_2 < (int)EnumPD_Inverter.AN2_S2_log)
                        res = wx;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_LekaIn1:
                    // The setting is the low nibble of the second half of register 208. 1 or 2
                    // passes wx through, higher settings turn it into 0 or 1, and 0 or negative
                    // settings give 0. The brace-free elses bind as in the motor temperature case.
                    long im_stellung_leit1 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble2();
                    if (im_stellung_leit1 > 0 && im_stellung_leit1 < 3)
                        res = wx;
                    else if (im_stellung_leit1 > 2)
                        if (wx > 0) res = 1; else res = 0;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_LekaIn1_p706:
                    long im_stellung_leit1_2 = long.MaxValue;
                    foreach (DAOLiveParameter dAOLiveParameter in cC.LiveParameters)
                    {
                        if (dAOLiveParameter.ParameterID == (int)EnumParameterID.SK_DI_Settings) //p706:DI1 Settings
                        {
                            im_stellung_leit1_2 = Convert.ToInt32(dAOLiveParameter.Value);
                            break;
                        }
                    }
                    // Settings from 1 up to just below DI1_log pass wx through. DI1_log and higher
                    // give 0 or 1. A missing parameter is long.MaxValue and so also lands in the
                    // 0/1 branch.
                    if (im_stellung_leit1_2 > 0 && im_stellung_leit1_2 < (int)EnumPD_Inverter.DI1_log)
                        res = wx;

                    else if (im_stellung_leit1_2 >= (int)EnumPD_Inverter.DI1_log)
                        if (wx > 0) res = 1; else res = 0;
                    else res = 0;
                    break;
                case EnumDisplayTyp.IM_MultiFunk_SchaltIn1_p906:
                    res = wx;
                    break;
                case EnumDisplayTyp.BerechnungAnalog_p754:
                    long startAdjust = long.MaxValue;
                    long ventilPosWay = long.MaxValue;
                    long analogOutput = long.MaxValue;
                    // Scans until all three p755, p761 and p791 values are found. A later
                    // duplicate ID is never read after the early break, but it would overwrite an
                    // earlier one while the scan continues.
                    foreach (DAOLiveParameter daolp in cC.LiveParameters)
                    {
                        if (daolp.ParameterID == (int)EnumParameterID.SK_AO1_Startpoint) //p755 Start_POINT (%)
                        {
                            startAdjust = Convert.ToInt32(daolp.Value);
                        }

                        if (daolp.ParameterID == (int)EnumParameterID.SK_AO1_VentilPosWay) //p761 Valve_WAY (%)
                        {
                            ventilPosWay = Convert.ToInt32(daolp.Value);
                        }

                        if (daolp.ParameterID == (int)EnumParameterID.SK_AO1_Output) //p791 AOut1 (%)
                        {
                            analogOutput = Convert.ToInt32(daolp.Value);
                        }
                        if (analogOutput != long.MaxValue && startAdjust != long.MaxValue && ventilPosWay != long.MaxValue) break;
                    }

                    // Any of the three parameters missing gives 0.
                    if (startAdjust == long.MaxValue || ventilPosWay == long.MaxValue || analogOutput == long.MaxValue)
                        res = 0;
                    else
                        res = (((float)(analogOutput - ventilPosWay) / (float)(200 - startAdjust)) * (wx - startAdjust) + ventilPosWay - 5000) / 10d;

                    break;
                case EnumDisplayTyp.IM_MultiFunk_LekaIn2:
                    // The setting is the high nibble of the second half of register 208, mapped
                    // the same way as the LekaIn1 case above.
                    long im_stellung_leit2 = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble2();
                    if (im_stellung_leit2 > 0 && im_stellung_leit2 < 3) res = wx;
                    else if (im_stellung_leit2 > 2)
                        if (wx > 0) res = 1;
                        else res = 0;
                    else res = 0;
                    break;
                case EnumDisplayTyp.StatusNetzüberwachung:
                    //Ist bei mir ein Bit, dann sollte es einfach Aktiv:Inaktiv-Anzeige erfolgen
                    if (wx > 0) res = 1; else res = 0;
                    break;
                case EnumDisplayTyp.SelectivRelais_p918:
                    // Only a p918 setting of 1 or 2 keeps wx. A missing, zero or other setting
                    // gives 0.
                    long val = long.MaxValue;
                    foreach (DAOLiveParameter daolp in cC.LiveParameters)
                    {
                        if (daolp.ParameterID == (int)EnumParameterID.SK_Selective_Relays) //p918 Selective Relays
                        {
                            val = Convert.ToInt32(daolp.Value);
                            break;
                        }
                    }
                    if (val > 0 && val < 3) res = wx;
                    else res = 0;
                    break;
                case EnumDisplayTyp.Wert2NKS_Div1000:
                    // 65535 gives 0. Values above 32767 are shifted down by 65536, so 65000 gives
                    // -536 and so -0.536, while 32000 gives 32.0.
                    if (wx == 65535) res = 0;
                    else if (wx > 32767)
                    {
                        wx = wx - 65536;
                        res = wx / 1000d;
                    }
                    else res = wx / 1000d;
                    break;
                case EnumDisplayTyp.Wert2NKS_Div1000u:
                    if (wx == 65535) res = 0;
                    else res = wx / 1000d;
                    break;
                case EnumDisplayTyp.Wert2NKS_Div1000Step50:
                    if (wx == 65535) res = 0;
                    else res = ((wx * 50) / 1000d);
                    break;
                case EnumDisplayTyp.Wert2NKS_Div100:
                    if (wx == 65535) res = 0;
                    else res = (wx / 100d);
                    break;
                case EnumDisplayTyp.BerechnungTemp:
                    // Uses the same offset rule as Berechnung3 but with no setting check. 32767
                    // gives 0 and 33768 gives 10.0.
                    if (wx == 32767) res = 0;
                    else res = ((wx - 32768) / 100d);
                    break;
                case EnumDisplayTyp.Schalteingang_Sonder_906:
                    // The setting stays 0 when the p906 parameter is missing, empty or "--". res
                    // starts at 0, so a NotUsed setting logs 0 instead of the double.MaxValue
                    // sentinel.
                    int im_stellung_sh906 = 0;
                    res = 0;
                    foreach (DAOLiveParameter daolp in cC.LiveParameters)
                    {
                        if (daolp.ParameterID == (int)EnumParameterID.SK_Extension_DI_Function) //p906:DI Extension Function
                        {
                            if (string.IsNullOrEmpty(daolp.Value) || daolp.Value == "--") break;
                            im_stellung_sh906 = Convert.ToInt32(daolp.Value);
                            break;
                        }
                    }
                    if (im_stellung_sh906 != (int)EnumPD_Inverter.NotUsed)
                        res = GetIDTelegrammPart(GetActualDevice(), info.Tel_ID, (int)EnumTel_Val.LoByte_R2_bit0 + 10);
                    break;
                // Display types without their own case are logged unchanged.
                default: res = wx; break;
            }
        }
        catch (Exception ex)
        {
            INTError.ErrEintrag(TAG + ".CalculateValueForLog", ex);
            // A failed parameter conversion or calculation logs the raw value instead of the
            // sentinel.
            res = wx;
        }
        return res;
    }
    #endregion

    #region Weitere Methoden
    /// <summary>
    /// Uses the same bit mapping as the Zustand branch of GetCollectModulState: bit 0 off gives
    /// grey, then bits 3, 4, 2, 1 pick flashing red, dark red, red or yellow. This version has no
    /// non-negative test, so a negative value with bit 0 set is still coloured.
    /// </summary>
    public string GetModulstate(int wx)
    {
        string erg1 = "grau.png";
        try
        {
            if (Helpers.GetBitStatus(wx, 0))
            {
                erg1 = "gruen.png";
                if (Helpers.GetBitStatus(wx, 3)) erg1 = "rot_blinkend.png";
                else if (Helpers.GetBitStatus(wx, 4)) erg1 = "dunkelrot.png";
                else if (Helpers.GetBitStatus(wx, 2)) erg1 = "rot.png";
                else if (Helpers.GetBitStatus(wx, 1)) erg1 = "gelb.png";
            }
            else erg1 = "grau.png";
        }
        catch (Exception ex)
        {
            INTError.ErrEintrag(TAG + ".GetModulstate", ex);
        }
        return erg1;
    }
    #endregion

    #region Temperaturen
    /// <summary>
    /// Formats whole degrees Celsius for display and writes the matching unit, with a leading
    /// space, into w.Einheit. The caller must pass a display value object to receive the unit.
    /// </summary>
    public string TemperatureOutput(int Temperatur, DAODisplayValue w)
    {
        string res = "";
        try
        {
            if (Helpers.isFahrenheit)
            {
                // The converted value is truncated toward zero. 25 gives 77 and 21 gives 69, since
                // 69.8 becomes 69.
                Temperatur = (int)((Temperatur * 1.8) + 32);
                // res is set before w.Einheit is written, so if w is null the exception is logged
                // and the number string is still returned.
                res = Temperatur.ToString();
                w.Einheit = " °F";
            }
            else
            {
                res = Temperatur.ToString();
                w.Einheit = " °C";
            }
        }
        catch (Exception ex)
        {
            INTError.ErrEintrag(TAG + ".TemperatureOutput", ex);
        }
        return res;
    }

    /// <summary>
    /// Turns a sensor reading into a localized range text or a temperature string. Readings below
    /// 1082 give the low text. Readings above 2750 give the critical text, and readings from 1551
    /// to 2750 give the high text. Only readings from 1082 to 1550 are converted. It returns an
    /// empty string if an exception occurs before any text is set.
    /// </summary>
    public string GetTempPTCplus(int widerstand, DAODisplayValue w)
    {
        string res = "";
        try
        {
            if (widerstand < 1082)
                res = GetLocalizedString("datF_low");
            else if (widerstand > 2750)
                res = GetLocalizedString("datF_critical");
            else if (widerstand > 1550)
                res = GetLocalizedString("datF_high");
            else
            {
                double temp = widerstand / 1d;
                // The cubic polynomial is truncated to whole degrees Celsius before any Fahrenheit
                // conversion. For example, 1082 gives about 0.9, so 0 °C, and 1550 gives about
                // 128.6, so 128 °C, which TemperatureOutput shows as 262 °F.
                int ergTemp = (int)(
                    -2.180289E-07 * Math.Pow(temp, 3) + 0.0008129642 * Math.Pow(temp, 2) - 0.7221421 * temp + 106.689
                    );
                res = TemperatureOutput(ergTemp, w);
            }
        }
        catch (Exception ex)
        {
            INTError.ErrEintrag(TAG + ".GetTempPTCplus", ex);
        }
        return res;
    }
    #endregion
}
