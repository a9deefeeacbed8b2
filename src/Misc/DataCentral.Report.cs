/*
 * Turns the report layout rows stored for one device and visualisation into report entries, and
 * groups the entries into blocks by their block number. For each row, the value text is either
 * copied from the device's already formatted display pages or decoded from a raw telegram part
 * according to the row's display type. Some display types also pull error data, event lists, chart
 * data or a full formatted parameter list from the device's pages and parameter registers. The
 * code relies on shared DataCentral state: diagnosticDB, daoFactory, the current and active
 * device, and the device's raw register data, which must be loaded beforehand.
 */
using ICSharpCode.SharpZipLib.Zip;
using SQLite;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using XamarinDatalayerPCL.Base;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;
using static System.Net.Mime.MediaTypeNames;
using Application = Microsoft.Maui.Controls.Application;

namespace XamarinDatalayerPCL.Misc
{
    public partial class DataCentral
    {
        /// <summary>
        /// Returns a list of blocks, each a list of report entries, where the outer index is
        /// PDFBlock_ID minus one. dp_id and visuID select the layout rows, and dp_id also finds the
        /// device whose pages are searched. Raw register decoding and unit text instead go through
        /// the current device, and a few cases use the active device. Blocks that receive no
        /// entries stay as empty lists between the filled ones.
        /// </summary>
        public List<List<DAOPdfValue>> PdfFüllen(int dp_id, int visuID)
        {
            List<List<DAOPdfValue>> Pdfdisplay = new List<List<DAOPdfValue>>();
            try
            {
                // Each layout row yields exactly one entry, appended to its block in the order
                // this query returns the rows. PositionAufSeite is only copied into the entry and
                // does not affect the order.
                var pdfinfoList = diagnosticDB.GetPdfInfoZuSeite(dp_id, visuID);
                var valueList = new List<DAOPdfValue>();
                int index = 0;
                foreach (var pInfo in pdfinfoList)
                {
                  // A failing entry is logged and left out; the entries after it still follow.
                  try
                  {
                    DAOPdfValue pdfvalue = new DAOPdfValue();

                    pdfvalue.AnzeigeTyp = pInfo.Anzeigetyp_ID;
                    // The unit text is looked up for GetActualDevice(), not for the device found
                    // through dp_id.
                    pdfvalue.Einheit = IdUnitToUnitText(pInfo.Einheit_ID,GetActualDevice());
                    pdfvalue.Beschriftung = GetLocalizedString(pInfo.Uebersetzungs_ID);
                    pdfvalue.Id = pInfo.PDFInfo_ID;
                    pdfvalue.PositionAufSeite = pInfo.PositionAufSeite;
                    pdfvalue.TelegrammBlock = pInfo.Tel_ID;
                    // Placeholder text; the assignment after the value decoding replaces it with
                    // werttxt in every case.
                    pdfvalue.Wert = GetLocalizedString("b_keineAngabe");
                    string werttxt = "";


                    // The raw register value. It stays 0 when the text is copied from a display
                    // page, and some cases reset it to 0 so that the -1 check after the switch
                    // cannot override their text.
                    int wert = 0;
                    // When Tel_Val is 10, the text is not decoded here but copied from the
                    // formatted values already held in the device's display pages.
                    if (pInfo.Tel_Val == 10)
                    {
                        bool weiter = false;
                        var geraetIndex = GetDeviceIndexWithID(dp_id);
                        // Walks the pages in order. A match whose text is "--" is kept, but the
                        // search goes on, so the first matching value other than "--" wins. If
                        // every match is "--", the text stays "--". With no match at all, werttxt
                        // stays empty.
                        foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(geraetIndex).dAOPages)
                        {
                            foreach (var pVal in page.werte)
                            {
                                if (pVal.TelegrammBlock == pInfo.Tel_ID)
                                {
                                    pdfvalue.Wert = pVal.Wert;
                                    werttxt = pdfvalue.Wert;
                                    if (werttxt != "--")
                                    {
                                        weiter = true;
                                        break;
                                    }
                                }

                            }
                            // The flag carries the inner break out of the page loop as well, so
                            // later pages cannot overwrite the value that was found.
                            if (weiter)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Reads the raw telegram part for block Tel_ID of the current device,
                        // selected by Tel_Val. Every case below works on this integer.
                        wert = GetIDTelegrammPart(AktuellesGeraet, pInfo.Tel_ID, pInfo.Tel_Val);
                        // Anzeigetyp_ID is cast without a range check. An id with no matching case
                        // reaches default, which only logs it.
                        EnumDisplayTyp action = (EnumDisplayTyp)pInfo.Anzeigetyp_ID;
                        switch (action)
                        {
                            // These types show the raw integer as it is, except that 39321 is
                            // shown as "^^".
                            case EnumDisplayTyp.type_spannung:
                            case EnumDisplayTyp.type_spannung5:
                            case EnumDisplayTyp.type_spannung5AC:
                            case EnumDisplayTyp.type_spannungH:
                            case EnumDisplayTyp.type_ohm:
                            case EnumDisplayTyp.type_leitung:
                            case EnumDisplayTyp.type_mon_driftzeit:

                                if (wert == 39321)
                                {
                                    werttxt = "^^";
                                }
                                else
                                {
                                    werttxt = wert.ToString();
                                }
                                break;
                            case EnumDisplayTyp.type_modulzustand:
                                werttxt = GetModulstate(wert);
                                break;
                            // Cases that contain only a break produce no text here, so their
                            // entries end with an empty werttxt.
                            case EnumDisplayTyp.type_potential:
                                break;

                            case EnumDisplayTyp.type_prozent:
                                break;



                            case EnumDisplayTyp.type_of_iso1kHz:
                            case EnumDisplayTyp.type_of_Rckerf:
                            case EnumDisplayTyp.type_of_freq:
                            case EnumDisplayTyp.type_of_crg:
                                break;
                            case EnumDisplayTyp.type_mom_impuls:
                                break;
                            // The text comes from the operating-time helper, which reads by Tel_ID
                            // itself. wert is set to 0 so that the -1 check cannot replace that
                            // text.
                            case EnumDisplayTyp.type_of_betriebsstunden_percent:

                                wert = 0;

                                werttxt = GetOperatingTimePercentageRate(GetActualDevice(),pInfo.Tel_ID);
                                break;
                            case EnumDisplayTyp.type_of_betriebsstunden_dhms:
                                wert = 0;
                                werttxt = GetOperatingTime(GetActualDevice(), pInfo.Tel_ID);
                                break;
                            case EnumDisplayTyp.type_of_auto_ureset:
                                break;
                            case EnumDisplayTyp.type_mom_test:
                                break;
                            case EnumDisplayTyp.type_of_fl_dreh:
                                break;
                            case EnumDisplayTyp.type_of_display_netzspg:
                                // A raw 0 is shown as "115"; any other value, including -1 before
                                // the later check, is shown as "230".
                                if (wert == 0)
                                {
                                    werttxt = "115";
                                }
                                else
                                {
                                    werttxt = "230";
                                }
                                break;
                            case EnumDisplayTyp.type_of_showDateVisu:
                                break;
                            case EnumDisplayTyp.type_of_showDateFromDevice:
                                break;
                            case EnumDisplayTyp.type_leitung2:
                                break;



                            case EnumDisplayTyp.type_com_power2_spannung:
                                // The second value of diagnostic register 214 in the active raw
                                // data is a status that decides whether the voltage is shown.
                                long PowerStatus = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue2();
                                // The voltage is shown only when the raw value is not 32767 and
                                // the status is 1 or 2. The value is offset by 32768 and scaled by
                                // 1/100: 33018 gives 250 / 100, shown as "2.50". string.Format
                                // uses the current culture's decimal separator.
                                if (wert != 32767 && PowerStatus >= 1 && PowerStatus <= 2)
                                {
                                    werttxt = string.Format("{0:0.00}", (wert - 32768) / 100.0);
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;
                            case EnumDisplayTyp.type_mon_differential:
                                break;
                            case EnumDisplayTyp.type_mon_iso:
                                // Three reference values are read from registers 214 and 206. If
                                // any of them equals long.MaxValue, the result is "--".
                                long r0minMax = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(214).GetValue1();
                                long Resist0min = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue1();
                                long Resist0max = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(206).GetValue2();
                                if (r0minMax != long.MaxValue && Resist0min != long.MaxValue && Resist0max != long.MaxValue)
                                {
                                    // Maps wert linearly from the range r0minMax..200 onto
                                    // Resist0min..Resist0max, then subtracts 5000 and divides by
                                    // 10. Everything before the /10.0 is long arithmetic, so that
                                    // division truncates. Example: wert 100, r0minMax 0,
                                    // Resist0min 5000 and Resist0max 7000 give 100*2000/200 + 5000
                                    // = 6000, then 6000 - 5000 = 1000, and 1000 / 10 = 100.
                                    double iso_value = (((wert - r0minMax) * (Resist0max - Resist0min) / (200 - r0minMax) + Resist0min) - 5000) / 10.0;
                                    werttxt = iso_value.ToString();
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;
                            case EnumDisplayTyp.type_um1kHz:
                                // 39321 is shown as "^^"; any other value is shown in tenths, so
                                // 1234 becomes 123.4, formatted by ToString in the current
                                // culture.
                                if (wert == 39321)
                                {
                                    werttxt = "^^";
                                }
                                else
                                {
                                    werttxt = (wert / 10.0).ToString();
                                }
                                break;
                            case EnumDisplayTyp.type_stromRS485:
                                // Reads the value as a signed 16-bit number by subtracting 65536
                                // from anything above 32767. 65500 becomes -36 and is shown as
                                // -0.36. A raw 65535 becomes -1, which the check after the switch
                                // turns into "--".
                                if (wert > 32767)
                                {
                                    wert = wert - 65535 - 1;

                                }
                                werttxt = (wert / 100.0).ToString();
                                break;
                            case EnumDisplayTyp.type_temp_S4:
                                // Shown in thousandths, so a raw 23500 gives 23.5.
                                double temp_S4 = wert / 1000.0;
                                werttxt = temp_S4.ToString();
                                break;
                            case EnumDisplayTyp.type_mon_Tage:
                                // These three counter types multiply the raw count by 4, 10 and 60
                                // respectively, so a raw 5 gives 20, 50 and 300.
                                int days = wert * 4;
                                werttxt = days.ToString();
                                break;
                            case EnumDisplayTyp.type_mon_Woche:
                                int weeks = wert * 10;
                                werttxt = weeks.ToString();
                                break;
                            case EnumDisplayTyp.type_mon_halbJ:
                                int months = wert * 60;
                                werttxt = months.ToString();
                                break;
                            case EnumDisplayTyp.type_dauerS4S:
                                // The raw value counts 10-minute steps. Below 60 minutes the text
                                // is minutes with the minute label; otherwise it is h:mm with the
                                // hour label. A raw 3 gives "30" plus the minute label, and a raw
                                // 9 gives 90 minutes, shown as "1:30" plus the hour label.
                                long dauernd_sensor = wert * 10;
                                if (dauernd_sensor < 60)
                                {
                                    werttxt = dauernd_sensor.ToString() + " " + GetLocalizedString("e_Minute");

                                }
                                else
                                {
                                    werttxt = (dauernd_sensor / 60) + ":" + string.Format("{0:00}", dauernd_sensor % 60) + " " + GetLocalizedString("e_Hour");
                                }
                                break;
                            case EnumDisplayTyp.type_dauerS3S:
                                // Converts raw hours to seconds with int multiplication, so 2
                                // gives 7200.
                                int hour_sensor = wert * 3600;
                                werttxt = hour_sensor.ToString();

                                break;
                            case EnumDisplayTyp.type_passive_seit:
                                break;
                            case EnumDisplayTyp.type_mom_testzeit:
                                break;
                            case EnumDisplayTyp.type_kapa_messung:
                                break;
                            case EnumDisplayTyp.type_mon_histo_page_unten:
                                break;
                            case EnumDisplayTyp.type_global:

                                break;
                            case EnumDisplayTyp.type_mon_anzErrJahr:
                                break;
                            case EnumDisplayTyp.type_aux_start:
                                break;
                            case EnumDisplayTyp.type_mona:
                                // Converts seconds to whole hours by integer division, so 7199
                                // gives 1.
                                int hours = wert / 3600;
                                werttxt = hours.ToString();
                                break;
                            case EnumDisplayTyp.type_mona_minute:
                                break;
                            case EnumDisplayTyp.type_dauerS5S:
                                // Passes both values of raw register 72 from the active raw data
                                // to a helper that builds the text. The future variant below reads
                                // the same register and uses a different helper.
                                long error = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue2();
                                long timeStor = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue1();
                                werttxt = GetTimeLastError(timeStor, error);
                                break;
                            case EnumDisplayTyp.type_dauerS5S_future:
                                long errorFuture = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue2();
                                long timeStorFuture = daoFactory.GetAktiveDAORohdaten().GetDiagnoseRegisterAtIndex(72).GetValue1();
                                werttxt = GetTimeLastError_future(timeStorFuture, errorFuture);
                                break;
                            case EnumDisplayTyp.type_aux_minuten:
                                break;
                            case EnumDisplayTyp.type_aux_stunden:
                                break;
                            case EnumDisplayTyp.type_of_temp:
                                // Splits seconds into m:ss and pads seconds below 10 with a zero,
                                // so 125 gives "2:05".
                                int min = wert / 60;
                                int sek = wert - (min * 60);
                                werttxt = min.ToString();
                                werttxt = werttxt + ":";
                                if (sek < 10)
                                {
                                    werttxt = werttxt + "0";
                                }
                                werttxt = werttxt + sek.ToString();
                                break;
                            case EnumDisplayTyp.type_Temp_T1:
                                // The low nibble of register 208 on the current device decides
                                // whether T1 is shown; only 1 or 2 show the value. The value is
                                // offset by 32768, read in hundredths and shown with one decimal,
                                // so 34768 gives "20.0".
                                long h1 = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                                if (h1 > 0 && h1 < 3)
                                {
                                    werttxt = string.Format("{0:0.0}", (wert - 32768) / 100.0);
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;
                            case EnumDisplayTyp.type_Temp_T2:
                                // T2 uses the high nibble of the same register, with the same rule
                                // of 1 or 2 and the same scaling.
                                long h2 = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetHighNibble1();
                                if (h2 > 0 && h2 < 3)
                                {
                                    werttxt = string.Format("{0:0.0}", (wert - 32768) / 100.0);
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;

                            case EnumDisplayTyp.type_d0_monitorstatus:
                                break;
                            case EnumDisplayTyp.type_lock:
                                // 65535 and 65534 are reserved codes shown as localized texts; any
                                // other value is shown as seconds with the localized second label.
                                if (wert == 65535)
                                {
                                    werttxt = GetLocalizedString("b_Locked");
                                }
                                else if (wert == 65534)
                                {
                                    werttxt = GetLocalizedString("b_Unbestimmt");
                                }
                                else
                                {
                                    werttxt = wert.ToString() + " " + GetLocalizedString("e_Sekunde");
                                }
                                break;
                            case EnumDisplayTyp.type_mon_stat_ausw:
                                break;
                            case EnumDisplayTyp.type_mon_zustand:
                            case EnumDisplayTyp.type_com_sIn:
                                // 39321 is shown as "^^", 0 as "--" and 1 as "0", so for these the
                                // text differs from the raw number. From 2 upward the raw number
                                // is shown.
                                if (wert == 39321)
                                {
                                    werttxt = "^^";
                                }
                                else
                                {
                                    if (wert == 0)
                                    {
                                        werttxt = "--";
                                    }
                                    else if (wert == 1)
                                    {
                                        werttxt = "0";
                                    }
                                    else
                                    {
                                        werttxt = wert.ToString();
                                    }
                                }
                                break;
                            case EnumDisplayTyp.type_com_modus:
                                // Uses the same mapping as the status case above, and additionally
                                // shows 2 as "<<".
                                if (wert == 39321)
                                {
                                    werttxt = "^^";
                                }
                                else
                                {
                                    if (wert == 0)
                                    {
                                        werttxt = "--";
                                    }
                                    else if (wert == 1)
                                    {
                                        werttxt = "0";
                                    }
                                    else if (wert == 2)
                                    {
                                        werttxt = "<<";
                                    }
                                    else
                                    {
                                        werttxt = wert.ToString();
                                    }
                                }

                                break;

                            case EnumDisplayTyp.type_com_profibus_adr:
                                break;
                            case EnumDisplayTyp.type_com_profibus_baud:
                                break;
                            case EnumDisplayTyp.type_mon_dauerZeit:
                                break;
                            case EnumDisplayTyp.type_com_baudrate_can:
                                break;
                            case EnumDisplayTyp.type_com_kommunikation:
                                break;
                            case EnumDisplayTyp.type_com_modbus_adr:
                                break;
                            case EnumDisplayTyp.type_mon_strom:
                                break;
                            case EnumDisplayTyp.type_mona_mwert:
                                // Counts in quarter steps, so a raw 7 gives 1.75.
                                werttxt = (wert * 0.25).ToString();
                                break;
                            case EnumDisplayTyp.type_of_int8:
                                break;
                            case EnumDisplayTyp.type_kodierschalter:
                                break;
                            case EnumDisplayTyp.type_com_R_ri:
                                // Integer division by 50 drops the remainder, so 149 gives 2.
                                werttxt = (wert / 50).ToString();
                                break;

                            case EnumDisplayTyp.type_mon_kapazit:
                                // 0 is shown as "--" and 39321 as "^^"; other values are shown in
                                // tenths.
                                if (wert == 0)
                                {
                                    werttxt = "--";
                                }
                                else if (wert == 39321)
                                {
                                    werttxt = "^^";
                                }
                                else
                                {
                                    werttxt = (wert / 10.0).ToString();
                                }
                                break;

                            case EnumDisplayTyp.type_leitung_chk:
                                break;
                            case EnumDisplayTyp.type_of_field:
                                break;
                            case EnumDisplayTyp.type_Temp_T0:
                                // T0 accepts only low nibble 2 of register 208, a narrower rule
                                // than the 1 or 2 that T1 accepts on the same nibble.
                                long h0 = daoFactory.GetDAORohdatenAtIndex(GetActualDevice()).GetDiagnoseRegisterAtIndex((int)EnumTelID.PDMultifunk).GetLowNibble1();
                                if (h0 == 2)
                                {
                                    werttxt = string.Format("{0:0.0}", (wert - 32768) / 100.0);
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;

                            case EnumDisplayTyp.type_of_mon_stat_modus:
                                break;
                            case EnumDisplayTyp.type_of_power_display_spannung:
                                break;
                            case EnumDisplayTyp.type_of_power_display_status:
                                break;
                            case EnumDisplayTyp.type_fernbedienung:
                                break;
                            case EnumDisplayTyp.type_com_D0_Baudrate:
                                break;
                            case EnumDisplayTyp.type_e_Adresse:
                                break;
                            case EnumDisplayTyp.type_com_power_stat:
                                break;
                            case EnumDisplayTyp.type_pe_filenummer:
                                // Reads the file number from the active device, not from the
                                // device found through dp_id.
                                werttxt = daoFactory.GetAktivesDAOGeraetSimple().dAODevice.PE_Filenummer;
                                break;
                            case EnumDisplayTyp.type_Temp_Datum:
                                // A nonzero value counts seconds from 1970-01-01, so 86400 gives
                                // the next day at 00:00:00, with the month abbreviation from the
                                // current culture. The DateTimeKind is Unspecified, so no
                                // time-zone conversion is applied.
                                if (wert != 0)
                                {
                                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
                                    DateTime datum = epoch.AddSeconds(wert);
                                    werttxt = datum.ToString("yyyy-MMM-dd HH:mm:ss");
                                }
                                else
                                {
                                    werttxt = "--";
                                }
                                break;
                            case EnumDisplayTyp.type_of_version:
                                break;
                            case EnumDisplayTyp.type_com_hname:
                                break;
                            case EnumDisplayTyp.type_com_hyger_adresse:
                                break;
                            case EnumDisplayTyp.type_mom_grenzMasse:
                                break;
                            case EnumDisplayTyp.type_mon_lastMonat:
                                // Looks for block 135 in the active device's pages. The inner
                                // break only leaves the page loop, so the first value other than
                                // "--" is kept; if every match is "--", the text stays "--".
                                var geraet = GetActiveDAODeviceSimple();
                                foreach (var page in geraet.dAOPages)
                                {
                                    var werteKollektion = page.werte;
                                    var wert1 = werteKollektion.FirstOrDefault(x => x.TelegrammBlock == 135);
                                    if (wert1 != null)
                                    {
                                        werttxt = wert1.Wert;
                                        if (werttxt != "--")
                                        {
                                            break;
                                        };
                                    }
                                }
                                break;
                            case EnumDisplayTyp.type_mon_lastJahr:
                                // Runs the same search for block 136, but on the device found
                                // through dp_id rather than the active device.
                                var geraetIndex = GetDeviceIndexWithID(dp_id);
                                foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(geraetIndex).dAOPages)
                                {
                                    var werteKollektion = page.werte;
                                    var wert1 = werteKollektion.FirstOrDefault(x => x.TelegrammBlock == 136);
                                    if (wert1 != null)
                                    {
                                        werttxt = wert1.Wert;
                                        if (werttxt != "--")
                                        {
                                            break;
                                        };
                                    }
                                }
                                break;
                            case EnumDisplayTyp.type_of_com_devID:
                                // Shows the device id that was passed in, as text.
                                werttxt = dp_id.ToString();
                                break;

                            case EnumDisplayTyp.type_ip_l_adr:
                                break;
                            case EnumDisplayTyp.type_ip_s_adr:
                                break;
                            case EnumDisplayTyp.type_ip_mask:
                                break;
                            case EnumDisplayTyp.type_ip_r_adr:
                                break;
                            case EnumDisplayTyp.type_mona_installdatum:
                                break;
                            case EnumDisplayTyp.type_mona_stoerungen:
                                break;
                            case EnumDisplayTyp.type_mona_setvalue:
                                break;
                            case EnumDisplayTyp.type_fbs_zeitout:
                                break;
                            case EnumDisplayTyp.type_iso_set:
                                break;
                            case EnumDisplayTyp.type_set_iso_1kHz:
                                break;
                            case EnumDisplayTyp.type_iso_fct:
                                break;
                            case EnumDisplayTyp.type_set_iso_kurzPruef:
                                break;
                            case EnumDisplayTyp.type_a_fehlerspeicher:
                                wert = 0;  //es gibt eine andere Methode, um aus anderem Register auszulesen
                                // Zeroing wert above keeps the -1 check after the switch from
                                // overriding the helper's text.
                                werttxt = GetNormalOperatingTime(GetActualDevice(), pInfo.Tel_ID); ;
                                break;
                            case EnumDisplayTyp.type_mon_fehlerspeicher:
                                break;
                            case EnumDisplayTyp.type_zeit:
                                break;
                            case EnumDisplayTyp.type_mona_max:
                                break;
                            case EnumDisplayTyp.type_com_version:
                                break;
                            case EnumDisplayTyp.type_mom_pruef:
                                break;
                            default:
                                // Unknown display types are logged under the name
                                // getWertAusTelegramm, and their werttxt stays empty.
                                INTError.InfoEintragen(TAG + ".getWertAusTelegramm switch " + pInfo.Anzeigetyp_ID);
                                break;
                        }
                    }

                    // Replaces the placeholder, or the value copied from a page, with the text
                    // built in the branches above.
                    pdfvalue.Wert = werttxt;

                    // A raw value of -1 overrides any decoded text with "--". Cases that copy
                    // their text from pages or reset wert to 0 are never affected.
                    if (wert == -1)
                    {
                        pdfvalue.Wert = "--";
                    }
                    // Chart data starts as null and is set only by the chart block further down.
                    pdfvalue.DiagrammData = null;
                    valueList.Add(pdfvalue);
                    index++;
                    var atyp = pInfo.Anzeigetyp_ID;
                    var id = pInfo.Tel_ID;

                    // Error data is copied from the display-page value with the same block and
                    // display type. There is no break, so the last match on the last page wins.
                    if (pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.type_mon_isoFehler || pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.type_com_errMemory)
                    {
                        var geräteindex = GetDeviceIndexWithID(dp_id);
                        foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(geräteindex).dAOPages)
                        {
                            foreach (var pVal in page.werte)
                            {
                                if (pVal.TelegrammBlock == pInfo.Tel_ID && pVal.anzeigeTyp == pdfvalue.AnzeigeTyp)
                                {
                                    pdfvalue.ErrorData = pVal.ErrorData;
                                }
                            }
                        }
                    }
                    // Event lists are matched on display type alone, ignoring the telegram block,
                    // and the last match wins. This type also takes part in the chart-data search
                    // below.
                    if (pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_in_period_test)
                    {
                        var geräteindex = GetDeviceIndexWithID(dp_id);
                        foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(geräteindex).dAOPages)
                        {
                            foreach (var pVal in page.werte)
                            {
                                if (pVal.anzeigeTyp == pdfvalue.AnzeigeTyp)
                                {
                                    pdfvalue.Ereignisspeicher = pVal.EreignisListe;
                                }
                            }
                        }
                    }
                    // The parameter list is built from the device at index 0 of the device list,
                    // whatever dp_id is, and only when that device has parameter registers.
                    if (pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.action_parameterEinstellen && daoFactory.GetDAOGeraetSimpleAtIndex(0).dAOParaRegister != null)
                    {
                        pdfvalue.ParaList = new List<DAODisplay>();

                        // Groups the parameters by group index, in the order each group first
                        // appears. Each group starts with a heading entry whose label key is
                        // "p_g_" plus the index padded to four digits (group 3 gives "p_g_0003")
                        // and whose value is the marker "__Überschrift__".
                        var groupedDAOParaRegister = daoFactory.GetDAOGeraetSimpleAtIndex(0).dAOParaRegister.GroupBy(x => x.GetGroupIndex());
                        foreach (var group in groupedDAOParaRegister)
                        {
                            DAODisplay daoDisplay = new DAODisplay();
                            string groupIndex = string.Format("{0:0000}", group.Key);
                            daoDisplay.Beschriftung = GetLocalizedString("p_g_" + groupIndex);
                            daoDisplay.Wert = "__Überschrift__";
                            pdfvalue.ParaList.Add(daoDisplay);

                            // Sorts the entries of a group by position. OrderBy is stable, so
                            // equal positions keep their register order.
                            var sortedByPosition = group.OrderBy(x => x.GetPosition());
                            foreach (var para in sortedByPosition)
                            {
                                // Only visible parameters are listed; timestamp, sensor info and
                                // counter types are dropped before any formatting is done.
                                if (para.GetControlVisible() == true && para.GetParaTyp() != (int)EnumParaTyp.TYP_TIMESTAMP && para.GetParaTyp() != (int)EnumParaTyp.TYP_SENSORINFO && para.GetParaTyp() != (int)EnumParaTyp.TYP_COUNTER)
                                {
                                    DAODisplay daoDisplay1 = new DAODisplay();
                                    // The label key is "p_b_" plus the parameter id padded to five
                                    // digits, so id 42 gives "p_b_00042".
                                    string index2 = string.Format("{0:00000}", para.GetId());
                                    daoDisplay1.Beschriftung = GetLocalizedString("p_b_" + index2);

                                    double paraWert = 0;
                                    //aWert ist die Umgerechnete Zahl. Nicht der rohe Zahlenwert aus den Telegrammen.
                                    paraWert = para.ComputeAWert(para.GetWert(), Helpers.isFahrenheit);

                                    // The parameter's format string decides which layout branch
                                    // below is used. The alarm cases may replace it with a format
                                    // stored in the database.
                                    string formatierung = para.GetFormatierung();
                                    int typ = para.GetParaTyp();
                                    // A continue here skips the parameter completely, so it is
                                    // never added to the list. The alarm and raw cases add their
                                    // own entry and then skip the generic formatting.
                                    switch ((EnumParaTyp)typ)
                                    {
                                        case EnumParaTyp.TYP_INDIV_PARA:
                                        case EnumParaTyp.TYP_SELECT:
                                            continue;
                                        case EnumParaTyp.TYP_CHECK_CHANGE_PASSWORD:
                                        case EnumParaTyp.TYP_PASSWORD:
                                            continue;
                                        case EnumParaTyp.TYP_BITALARM:
                                        case EnumParaTyp.TYP_ALARM:
                                            // For parameters tied to visualisations, a format
                                            // stored per visualisation replaces the format text
                                            // when the database has one. It is looked up with the
                                            // active device's DP_ID and the current device's visu
                                            // id.
                                            if (para.paraObj.VisuIDs != null)
                                            {
                                                DAOParaFormat pf = diagnosticDB.GetParaFormat(GetActiveDAODeviceSimple().dAODevice.DP_ID, GetVisuID(GetActualDevice()), para.paraObj.Parameter_ID);
                                                if (pf != null)
                                                {
                                                    formatierung = pf.Formatierung;
                                                }
                                            }
                                            // The format holds texts separated by '/'. Without
                                            // '=', the raw value indexes the list: "a/b/c" with
                                            // value 1 shows the localized "b". With '=', each part
                                            // is a text=value pair: "x=0/y=4" with value 4 shows
                                            // the localized "y".
                                            var txtsplit = formatierung.Split('/');
                                            // Whether pairs are used is decided from the same
                                            // format the text list above came from.
                                            bool raw = formatierung.Contains("=");
                                            double max = para.GetMax();

                                            if (raw == false)
                                            {

                                                // A raw value outside the list is shown as the
                                                // number itself.
                                                daoDisplay1.Wert = para.GetWert() < txtsplit.Length ? GetLocalizedString(txtsplit[para.GetWert()]) : para.GetWert().ToString();
                                            }
                                            else
                                            {
                                                foreach (var txt in txtsplit)
                                                {
                                                    var txtsp = txt.Split('=');
                                                    // Convert.ToInt32 throws on a part that has no
                                                    // number after '='. When no pair matches, this code
                                                    // never sets Wert.
                                                    if (Convert.ToInt32(txtsp[1]) == para.GetWert())
                                                    {
                                                        daoDisplay1.Wert = GetLocalizedString(txtsp[0]);
                                                    }
                                                }
                                            }
                                            pdfvalue.ParaList.Add(daoDisplay1);
                                            continue;
                                        case EnumParaTyp.TYP_IPADDRESS:
                                            continue;
                                        case EnumParaTyp.TYP_BOOLEAN:
                                        case EnumParaTyp.TYP_BOOLEAN_DIRECT:
                                            continue;
                                        case EnumParaTyp.TYP_RAW:
                                            // Raw parameters show the unconverted register value,
                                            // not the converted paraWert.
                                            daoDisplay1.Wert = para.GetWert().ToString();
                                            pdfvalue.ParaList.Add(daoDisplay1);
                                            continue;
                                    }
                                    // The generic text is built from pieces in the order sig3,
                                    // text1, sig2, sig1, sigkomma and unit. Each format case fills
                                    // only some of these pieces.
                                    string text1 = "";
                                    string sig1 = "";
                                    string sig2 = "";
                                    string sig3 = "";
                                    string sigkomma = "";
                                    double remainder_s;
                                    double remainder_h;
                                    switch (formatierung)
                                    {
                                        case "%1s":
                                        case "%2s":
                                            // For string formats the low byte goes to sigkomma and
                                            // the high byte to sig2, so 0x4241 prints 'B' before
                                            // 'A': the high byte comes first.
                                            char highByteChar1 = (char)(para.GetWert() & 0xFF);
                                            sigkomma = highByteChar1.ToString();
                                            char lowByteChar1 = (char)((para.GetWert() >> 8) & 0xFF); // Return the high byte
                                            sig2 = lowByteChar1.ToString();
                                            break;

                                        case "%2z":
                                        case "%3z":
                                        case "%4z":
                                            // With unit 1 the separator after the middle part is
                                            // labelled as hours; with any other unit it is
                                            // labelled as minutes.
                                            if (para.GetEinheit() == 1)
                                            {
                                                sig1 = GetLocalizedString("e_Hour");
                                            }
                                            else
                                            {
                                                sig1 = GetLocalizedString("e_Minute");
                                            }

                                            // Splits the converted value by 3600 and 60, so 3725
                                            // gives the parts 1, 2 and 5. For 45 the leading 0 and
                                            // the minutes 0 are both dropped later, which leaves
                                            // just "45" plus the unit.
                                            remainder_s = Math.Floor(paraWert / 3600);
                                            sig3 = remainder_s.ToString();
                                            remainder_s = Math.Floor((paraWert % 3600) / 60);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = paraWert % 60;
                                            sigkomma = remainder_h.ToString();
                                            break;

                                        case "%5z":
                                        case "%6z":
                                            // Uses the same split as the case above, with an extra
                                            // label in text1: day and hour for unit 1, otherwise
                                            // hour and minute.
                                            if (para.GetEinheit() == 1)
                                            {
                                                sig1 = GetLocalizedString("e_Hour");
                                                text1 = GetLocalizedString("e_Day");
                                            }
                                            else
                                            {
                                                sig1 = GetLocalizedString("e_Minute");
                                                text1 = GetLocalizedString("e_Hour");
                                            }

                                            remainder_s = Math.Floor(paraWert / 3600);
                                            sig3 = remainder_s.ToString();
                                            remainder_s = Math.Floor((paraWert % 3600) / 60);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = paraWert % 60;
                                            sigkomma = remainder_h.ToString();
                                            break;

                                        case "%2d":
                                        case "%3d":
                                        case "%4d":
                                        case "%5d":
                                            // Integer formats print the converted value unchanged.
                                            sig1 = "";
                                            sigkomma = paraWert.ToString();
                                            break;

                                        case "%2.1f":
                                        case "%3.1f":
                                        case "%4.1f":
                                        case "%5.1f":
                                        case "%6.1f":
                                            // One decimal: the value is rounded to tenths first,
                                            // then the whole part goes to sig2 and the tenths to
                                            // sigkomma, joined by a comma. 12.34 gives "12,3" and
                                            // 12.96 gives "13,0".
                                            sig1 = ",";
                                            paraWert = Math.Round(paraWert, 1);
                                            remainder_s = Math.Floor(paraWert);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = Math.Round(paraWert % 1 * 10);
                                            sigkomma = remainder_h.ToString();
                                            break;

                                        case "%3.1z":
                                        case "%4.1z":
                                        case "%5.1z":
                                            // Works like the .1f cases.
                                            sig1 = ",";
                                            paraWert = Math.Round(paraWert, 1);
                                            remainder_s = Math.Floor(paraWert);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = Math.Round(paraWert % 1 * 10);
                                            sigkomma = remainder_h.ToString();
                                            break;

                                        case "%3.2z":
                                            // Works like the .2f cases.
                                            sig1 = ",";
                                            paraWert = Math.Round(paraWert, 2);
                                            remainder_s = Math.Floor(paraWert);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = Math.Round(paraWert % 1 * 100);
                                            sigkomma = remainder_h.ToString("00");
                                            break;

                                        case "%6.1z":
                                            sig1 = ",";
                                            // Splits the whole part by 60 into sig3 and sig2 and
                                            // puts the tenths into sigkomma. text1 names the
                                            // larger unit: hour for unit 1, otherwise minute.
                                            // 125.5 gives "2", the label, then "5,5". The value
                                            // is rounded to tenths first.
                                            paraWert = Math.Round(paraWert, 1);
                                            remainder_s = Math.Floor(paraWert / 60);
                                            sig3 = remainder_s.ToString();
                                            remainder_h = Math.Floor(paraWert % 60);
                                            sig2 = remainder_h.ToString();
                                            remainder_s = Math.Round(paraWert % 1 * 10);
                                            sigkomma = remainder_s.ToString();

                                            if (para.GetEinheit() == 1)
                                            {
                                                text1 = GetLocalizedString("e_Hour");
                                            }
                                            else
                                            {
                                                text1 = GetLocalizedString("e_Minute");
                                            }
                                            break;

                                        case "%6.2z":
                                        case "%7.2z":
                                            sig1 = ",";
                                            // Uses the same split as %6.1z, but with the value
                                            // rounded to hundredths, padded to two digits.
                                            paraWert = Math.Round(paraWert, 2);
                                            remainder_s = Math.Floor(paraWert / 60);
                                            sig3 = remainder_s.ToString();
                                            remainder_h = Math.Floor(paraWert % 60);
                                            sig2 = remainder_h.ToString();
                                            remainder_s = Math.Round(paraWert % 1 * 100);
                                            sigkomma = remainder_s.ToString("00");

                                            if (para.GetEinheit() == 1)
                                            {
                                                text1 = GetLocalizedString("e_Hour");
                                            }
                                            else
                                            {
                                                text1 = GetLocalizedString("e_Minute");
                                            }
                                            break;

                                        case "%4.2h":
                                            {
                                                // The value times 100, rounded to int, is split
                                                // into its high byte before the dot and its low byte
                                                // after it, padded to two digits. rem 258 (0x0102)
                                                // gives "1.02".
                                                int rem = (int)Math.Round(paraWert * 100);
                                                sigkomma = ((rem & 0xFF00) >> 8).ToString() + "." + (rem & 0xFF).ToString("D2");
                                                break;
                                            }

                                        case "%4.2f":
                                        case "%5.2f":
                                        case "%6.2f":
                                            sig1 = ",";
                                            // Two decimals, rounded and padded, so 3.456 gives
                                            // "3,46", 3.05 gives "3,05" and 3.996 gives "4,00".
                                            paraWert = Math.Round(paraWert, 2);
                                            remainder_s = Math.Floor(paraWert);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = Math.Round(paraWert % 1 * 100);
                                            sigkomma = remainder_h.ToString("00");
                                            break;

                                        case "%6.3f":
                                            sig1 = ",";
                                            // Three decimals, rounded and padded, so 1.005 gives
                                            // "1,005".
                                            paraWert = Math.Round(paraWert, 3);
                                            remainder_s = Math.Floor(paraWert);
                                            sig2 = remainder_s.ToString();
                                            remainder_h = Math.Round(paraWert % 1 * 1000);
                                            sigkomma = remainder_h.ToString("000");
                                            break;

                                        default:
                                            // Unknown formats are logged and leave every piece
                                            // empty, so the text is only spaces followed by the
                                            // unit.
                                            INTError.InfoEintragen(TAG + ".PdfFüllen " + formatierung + " nicht vorhaden");
                                            break;
                                    }
                                    // Each label gets a trailing space. A leading part of "0" is
                                    // removed together with its label, and a middle part of "0" is
                                    // removed too unless a decimal comma follows it.
                                    text1 = text1 + " ";
                                    sig1 = sig1 + " ";
                                    if (sig3 == "0")
                                    {
                                        sig3 = "";
                                        text1 = "";
                                        if (sig2 == "0" && sig1 != ", ")
                                        {
                                            sig2 = "";
                                            sig1 = "";
                                        }
                                    }

                                    // The decimal comma loses its space so that decimals read
                                    // "12,3". An empty text1 still contributes one leading space.
                                    if (sig1 == ", ")
                                    {
                                        sig1 = ",";
                                    }
                                    // Unit id 5 is written as the literal "Ohm"; every other id
                                    // goes through the unit lookup for the current device.
                                    string einheit = "Ohm";
                                    if (para.GetEinheit() != 5)
                                    {
                                        einheit = IdUnitToUnitText(para.GetEinheit(), GetActualDevice());
                                    }
                                    daoDisplay1.Wert = sig3 + text1 + sig2 + sig1 + sigkomma + einheit;

                                    //Sonderbehandlung
                                    if (typ == (int)EnumParaTyp.TYP_LOCK && paraWert == 65535)
                                    {
                                        daoDisplay1.Wert = GetLocalizedString("b_Locked");
                                    }
                                    pdfvalue.ParaList.Add(daoDisplay1);
                                }
                            }                            
                        }
                    }

                    // Chart types copy DiagrammData from the display-page value with the same
                    // block and display type. Only non-null data is taken, and the last such match
                    // wins.
                    if(pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_3Bins ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_5Bins ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_6Bins ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_8Bins ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_tage2 ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_histogramm_drehfeld ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_in_period_test ||
                        pInfo.Anzeigetyp_ID == (int)EnumDisplayTyp.show_single)
                    {
                        int x = pInfo.Anzeigetyp_ID;
                        var geräteindex = GetDeviceIndexWithID(dp_id);
                        foreach (var page in daoFactory.GetDAOGeraetSimpleAtIndex(geräteindex).dAOPages)
                        {
                            foreach (var pVal in page.werte)
                            {
                                if (pVal.TelegrammBlock == pInfo.Tel_ID && pVal.anzeigeTyp == pdfvalue.AnzeigeTyp && pVal.DiagrammData!=null)
                                {
                                    pdfvalue.DiagrammData = pVal.DiagrammData;
                                }
                            }
                        }


                    }

                    // PDFBlock_ID counts from 1. Missing blocks are added as empty lists so the
                    // index exists: PDFBlock_ID 3 on an empty result adds three lists, and the
                    // entry goes into the third.
                    int blocknummer = pInfo.PDFBlock_ID - 1;
                    while (Pdfdisplay.Count <= blocknummer)
                    {
                        Pdfdisplay.Add(new List<DAOPdfValue>());
                    }
                    Pdfdisplay.ElementAt(blocknummer).Add(pdfvalue);
                  }
                  catch (Exception ex)
                  {
                    INTError.ErrEintrag(TAG + ".PdfFüllen", ex);
                  }
                }
            } 
            catch(Exception ex)
            {
                // Only a failing layout query ends here, with no blocks.
                INTError.ErrEintrag(TAG + ".PdfFüllen", ex);
            }
            return Pdfdisplay;
        }
    }
}
