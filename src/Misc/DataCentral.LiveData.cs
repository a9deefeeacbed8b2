/*
 * Reports how many devices exist and whether a device's setup has finished. Turns
 * semicolon-separated text into DiagrammData series, with one series per header column after the
 * first and one point per data row. Holds separate live and inspection MemoryStreams for other
 * code to set, read and clear. Device identification starts in SetDAODeviceSimpleTelegrams or
 * SetDAODeviceSimpleDemo, which choose known, unknown or old-ES setup depending on which
 * diagnostic registers hold values. SetUpKnownDevice fills the device entry from those registers,
 * syncs it with the local database, then walks the diagnostic database from family to device list,
 * family version and parameter version, and finally sets IsDataComplete, which GetDataComplete
 * reads. Every public method catches exceptions and logs them through INTError instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DataEvents;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Interfaces;

namespace XamarinDatalayerPCL.Misc
{
    public partial class DataCentral
    {

        //---------------------------------------------------
        //---------------------------------------------------

        public int GetNumberDevices()
        {

            // Stays 0 when the device list cannot be read, so callers see no devices rather than
            // an exception.
            int res = 0;

            try
            {
                res = daoFactory.GetAllDAOGeraete().Count;

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetNumberDevices", ex);
            }

            return res;
        }


        //---------------------------------------------------
        //---------------------------------------------------

        public Boolean GetDataComplete(int GeräteIndex)
        {
            Boolean res = false;
            try
            {
                // A missing device at GeräteIndex yields false, the same as a device whose setup
                // has not run; SetUpKnownDevice sets IsDataComplete to true at the end of its
                // matching.
                if (daoFactory.GetDAOGeraet(GeräteIndex) != null)
                {
                    res = daoFactory.GetDAOGeraet(GeräteIndex).IsDataComplete;

                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetDataComplete", ex);
            }
            return res;
        }


        //---------------------------------------------------
        //---------------------------------------------------

        public DiagrammData GetIMDiagrammData(String dateiInhalt, out Boolean correct)
        {

            // Returned even on failure; if parsing throws partway, legendenText and Einheit_ID may
            // already be set while werte keeps the value a new DiagrammData has.
            DiagrammData res = new DiagrammData();
            // Turns false only for a data line that has no semicolon but more than two characters;
            // shorter lines, such as blank ones, are skipped silently.
            correct = true;
            try
            {
                // Splits only at CR LF, so the text must use that line ending for rows to be
                // separated.
                var Lines = dateiInhalt.Split(new[] { "\r\n" }, StringSplitOptions.None);
                var count = 0;
                List<ObservableCollection<DiagrammValues>> diagrammWerteTyp3;
                if (Lines.Length > 0)
                {
                    // RemoveEmptyEntries drops empty fields, so a trailing semicolon does not
                    // create an extra series. Field 0 is the time column and each later field
                    // names one series.
                    var Legende = Lines[0].Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    // Number of series: header fields minus the time column.
                    count = Legende.Length - 1;
                    List<String> Legende1 = new List<String>();
                    List<int> einheit = new List<int>();
                    for (int i = 1; i < Legende.Length; i++)
                    {
                        Legende1.Add(Legende[i].Replace("\"", ""));
                        int pos1 = (Legende[i]).IndexOf('[');

                        // The length check keeps Substring from reading past the end. Example:
                        // header "Zeit;A[F1];B[DI2]" gives count 2, legends A[F1] and B[DI2], and
                        // Einheit_ID {0, 23}, because only B has "DI" right after its '['.
                        if (Legende[i].Length > pos1 + 2)
                        {
                            if ((Legende[i]).Substring(pos1 + 1, 2) == "DI")
                            {
                                einheit.Add(23);
                            }
                            else
                            {
                                einheit.Add(0);
                            }
                        }
                        else
                        {
                            einheit.Add(0);
                        }

                    }
                    res.legendenText = Legende1.ToArray();
                    res.Einheit_ID = einheit.ToArray();
                }


                // One collection per series, created in header order, so series k receives column
                // k+1 of every row.
                diagrammWerteTyp3 = new List<ObservableCollection<DiagrammValues>>();
                // 0 - Sec , 1 - NTC .....
                for (int f = 0; f < count; f++)
                {
                    // Observable ist gut, um Daten nach und nach aufzubauen
                    diagrammWerteTyp3.Add(new ObservableCollection<DiagrammValues>());
                }

                for (int i = 1; i < Lines.Length; i++)
                {
                    if (Lines[i].Contains(";"))
                    {
                        // Column 0 of the row becomes the x value for every series. Each later
                        // column is parsed with double.Parse in the current culture. A row with
                        // more value columns than there are series makes ElementAt throw, which
                        // ends parsing through the outer catch.
                        var fields = Lines[i].Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                        // 0 -Sec  1 - NTC...
                        for (int u = 1; u < fields.Length; u++)
                        {
                            // Example: row "5;3;2" adds point ("5", 3) to series 0 and ("5", 2) to
                            // series 1.
                            diagrammWerteTyp3.ElementAt(u - 1).Add(new DiagrammValues(fields[0], double.Parse(fields[u])));
                        }
                    }
                    else if (Lines[i].Length > 2)
                    {
                        correct = false;
                    }
                }


                // Axis labels are fixed here and not taken from the header.
                res.xAchseText = GetLocalizedString("fra_we_Sekunde");
                res.yAchseText = "";
                res.werte = diagrammWerteTyp3.ToArray();


            }
            catch (Exception ex)
            {
                // Logged under this method's tag; the partly filled res is still returned below.
                INTError.ErrEintrag(TAG + ".getIMDiagrammData", ex);
            }
            return res;
        }

        //---------------------------------------------------
        //---------------------------------------------------

        public void InitLiveData(int GeräteIndex)
        {
            try
            {
                // Clears infos before the live chart layout is rebuilt.
                infos = null ;

                // Log definitions are selected by the device's DP_ID and Visu_ID; Visu_ID is
                // filled by SetUpKnownDevice, so the entries selected here depend on that setup
                // having run.
                var logInfoList = diagnosticDB.GetLogInfoObjects(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).Visu_ID);

                // Replaces any earlier live chart for this device; if a later step throws, the
                // device keeps this empty DiagrammData.
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData = new DiagrammData();
                
                // log infos an das Geraet anfügen

                var LegendenText = new List<String>();
                var Einheit_ID = new List<int>();
                var Parameter_ID = new List<String>();
                List<ObservableCollection<DiagrammValues>> Werte = new List<ObservableCollection<DiagrammValues>>();

                foreach (LogInfo info in logInfoList)
                {
                    // Only entries with PositionInListe below 20 become series. The four lists
                    // grow together, so index k in legendenText, werte, Einheit_ID and
                    // Parameter_ID describes the same log entry.
                    if (info.PositionInListe < 20)
                    {
                        // Legend text is the localized string for the entry's translation key.
                        LegendenText.Add(GetLocalizedString(info.Uebersetzungs_ID));
                        Werte.Add(new ObservableCollection<DiagrammValues>());
                        Parameter_ID.Add(info.Parameter_ID);
                        if (info.Einheit_ID == 23)
                        {
                            Einheit_ID.Add(23);
                        }
                        else
                        {
                            Einheit_ID.Add(info.Einheit_ID);
                        }
                    }
                }

                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.legendenText = LegendenText.ToArray();
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.werte = Werte.ToArray();
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.Einheit_ID = Einheit_ID.ToArray();
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.Parameter_ID = Parameter_ID.ToArray();
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.xAchseText = "";
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.yAchseText = "";
                // Live data is marked as diagram type 1, and every series starts empty.
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).liveData.diagrammTyp = 1;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".InitLiveData", ex);
            }
        }


        //---------------------------------------------------
        //---------------------------------------------------

        public void SetLiveDataStream(MemoryStream ms)
        {
            try
            {
                // Stores the caller's stream reference without copying it, so the caller and this
                // class share one stream object.
                LiveDataStream = ms;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetLiveDataStream", ex);

            }
        }

        //---------------------------------------------------
        //---------------------------------------------------

        public MemoryStream GetLiveDataStream()
        {
            try
            {
                // Null when no stream was set, or after ClearLiveDataStream.
                return LiveDataStream;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetLiveDataStream", ex);
            }
            return null;
        }

        //---------------------------------------------------
        //---------------------------------------------------

        public void ClearLiveDataStream()
        {
            try
            {
                // Drops only the reference and does not dispose the stream, so it stays usable by
                // anyone else who holds it.
                LiveDataStream = null;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".ClearLiveDataStream", ex);
            }
        }



        /*
         
          z.b.
      
          

          "Zeit(s)"; "InSP_NTC[F1]"; "InSP_NTC[F2]"; "InSP_NTC[F3]"; "InSP_NTC[F4]"; 
          "InSP_PTC[F1]"; "InSP_PTC[F2]"; "InSP_PTC[F3]"; "InSP_PTC[F4]"; "intern_Twp2"; 

          "01.02.2020 18:55:20,130"; "-2,2"; "-1,2"; "-6,6"; "0,3"; "1,7"; "3,7"; "1,9"; "3,6"; "9,3"; 
          "01.02.2020 18:54:20,137"; "-2,1"; "-1,2"; "-6,6"; "0,3"; "1,7"; "3,8"; "1,9"; "3,6"; "12"; 
          "01.02.2020 18:53:20,170"; "-1,7"; "-1,2"; "-6,4"; "0,2"; "1,7"; "4"; "1,9"; "3,6"; "11,6"; 
          "01.02.2020 18:52:19,900"; "-1,1"; "-1,2"; "-6,1"; "0,3"; "1,7"; "4,3"; "1,8"; "3,5"; "11,4"; 
          "01.02.2020 18:51:19,785"; "-0,3"; "-1,2"; "-5,7"; "0,3"; "1,7"; "4,6"; "1,7"; "3,6"; "11,2"; 
          "01.02.2020 18:50:19,178"; "0,5"; "-1,2"; "-5,5"; "0,2"; "1,7"; "4,7"; "1,8"; "3,6"; "11"; 
          "01.02.2020 18:49:19,160"; "1,1"; "-1,2"; "-5,1"; "0,2"; "1,7"; "5,1"; "1,8"; "3,6"; "11,7"; 
          "01.02.2020 18:48:19,023"; "1,6"; "-1,1"; "-4,6"; "0,2"; "1,8"; "5,4"; "1,8"; "3,6"; "12"; 
          "01.02.2020 18:47:18,647"; "2,1"; "-1,2"; "-4,2"; "0,2"; "1,8"; "5,7"; "1,8"; "3,6"; "12,6"; 
          "01.02.2020 18:46:17,756"; "2,5"; "-1,3"; "-3,8"; "0,3"; "1,8"; "6"; "1,8"; "3,6"; "13,2"; 
          "01.02.2020 18:45:17,408"; "2,9"; "-1,3"; "-3,6"; "0,2"; "1,8"; "6,2"; "1,6"; "3,6"; "13,8"; 
          "01.02.2020 18:44:17,473"; "3,3"; "-1,2"; "-3,4"; "0,2"; "1,8"; "6,6"; "1,8"; "3,7"; "14,4"; 
          "01.02.2020 18:43:16,618"; "3,6"; "-1,4"; "-3,1"; "0,3"; "1,8"; "7"; "1,8"; "3,7"; "14,8"; 
          "01.02.2020 18:42:16,022"; "3,9"; "-1,6"; "-2,8"; "0,8"; "1,7"; "7,3"; "1,7"; "3,7"; "15,2"; 
          "01.02.2020 18:40:16,032"; "4,2"; "-1,4"; "-2,4"; "0,3"; "1,7"; "7,6"; "1,7"; "3,8"; "15,7"; 
          "01.02.2020 18:39:15,160"; "4,6"; "-1,5"; "-2,1"; "0,2"; "1,7"; "8,2"; "1,7"; "3,8"; "16"; 
          "01.02.2020 18:38:15,255"; "4,9"; "-1,5"; "-1,8"; "0,2"; "1,7"; "8,7"; "1,9"; "3,8"; "16,3"; 
          "01.02.2020 18:37:13,952"; "5,2"; "-1,6"; "-1,3"; "0,2"; "1,7"; "9"; "1,7"; "3,8"; "16,6"; 
          "01.02.2020 18:35:13,192"; "5,5"; "-1,3"; "-1"; "0,3"; "1,7"; "9,8"; "1,7"; "3,7"; "16,7"; 
          "01.02.2020 18:34:11,732"; "4"; "-1,3"; "-1,3"; "0,3"; "1,7"; "10,9"; "1,5"; "0"; "16,4"; 
          "01.02.2020 18:33:12,338"; "2,6"; "-1,3"; "-2,1"; "0,4"; "1,7"; "11,4"; "1,5"; "0"; "15,9";


       */


        //------------------------------------------------------------
        //------------------------------------------------------------

        public DiagrammData ReadLiveData(MemoryStream stream)
        {
            try
            {
                // ReadToEnd starts at the stream's current position, so a stream that has just
                // been written must be rewound first or the content is empty. A null stream makes
                // the StreamReader constructor throw, and the outer catch turns that into a null
                // return.
                var content = new System.IO.StreamReader(stream).ReadToEnd();


                DiagrammData res = new DiagrammData();

                // Parsing errors are caught here so that the partly filled res is still returned;
                // only a failure to read the stream leads to null.
                try
                {


                    // Splits at Environment.NewLine, so rows must use the running platform's line
                    // ending.
                    var Lines = content.Split(new[] { System.Environment.NewLine }, StringSplitOptions.None);
                    var count = 0;
                    List<ObservableCollection<DiagrammValues>> diagrammWerteTyp3;
                    if (Lines.Length > 0)
                    {
                        // Empty fields are kept here, so a trailing semicolon produces a last,
                        // empty header field.
                        var Legende = Lines[0].Split(new[] { ";" }, StringSplitOptions.None);
                        count = Legende.Length - 1;
                        List<String> Legende1 = new List<String>();
                        List<int> einheit = new List<int>();
                        // The loop stops before the last header field. Example:
                        // "Zeit;A[DI1];B[F2];" splits into Zeit, A[DI1], B[F2] and an empty field.
                        // count is 3, the legends become A[DI1] and B[F2], and Einheit_ID becomes
                        // {23, 0}.
                        for (int i = 1; i < count; i++)
                        {
                            Legende1.Add(Legende[i].Replace("\"", ""));
                            int pos1 = (Legende[i]).IndexOf('[');
                            if (Legende[i].Length > pos1 + 2)
                            {
                                if ((Legende[i]).Substring(pos1 + 1, 2) == "DI")
                                {
                                    einheit.Add(23);
                                }
                                else
                                {
                                    einheit.Add(0);
                                }
                            }
                            else
                            {
                                einheit.Add(0);
                            }
                        }
                        res.legendenText = Legende1.ToArray();
                        res.Einheit_ID = einheit.ToArray();
                    }


                    // Creates count - 1 series, one for each header field the loop above used.
                    diagrammWerteTyp3 = new List<ObservableCollection<DiagrammValues>>();
                    // 0 - Sec , 1 - NTC .....
                    for (int f = 0; f < count - 1; f++)
                    {
                        // Observable ist gut, um Daten nach und nach aufzubauen
                        diagrammWerteTyp3.Add(new ObservableCollection<DiagrammValues>());
                    }


                    for (int i = 1; i < Lines.Length; i++)
                    {
                        // Empty lines, such as the one after a final line break, are skipped.
                        if (Lines[i].Length > 0)
                        {
                            var fields = Lines[i].Split(new[] { ";" }, StringSplitOptions.None);

                            // 0 -Sec  1 - NTC...
                            for (int u = 1; u < count; u++)
                            {
                                // Example: row "t;4;7;" fills series 0 with ("t", 4) and series 1
                                // with ("t", 7); the field after the last semicolon is never read.
                                // A row with fewer fields than the header makes fields[u] throw,
                                // which ends parsing through the inner catch.
                                diagrammWerteTyp3.ElementAt(u - 1).Add(new DiagrammValues(fields[0], double.Parse(fields[u])));
                            }
                        }
                    }

                    res.xAchseText = GetLocalizedString("Zeit");
                    res.yAchseText = "";
                    res.werte = diagrammWerteTyp3.ToArray();


                }

                catch (Exception ex)
                {

                    INTError.ErrEintrag(TAG + ".readLiveData", ex);
                }


                return res;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".readLiveData", ex);
            }

            // Reached only when reading the stream itself fails.
            return null;

        }

        //------------------------------------------------------
        //------------------------------------------------------


        public void SetINTspectionMemoryStream(MemoryStream ms)
        {
            try
            {
                // Stores a reference in the same way as SetLiveDataStream but in its own field, so
                // the live and inspection streams are independent.
                INTspectionMemoryStream = ms;

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetLiveDataStream", ex);

            }
        }

        //------------------------------------------------------

        public MemoryStream GetINTspectionMemoryStream()
        {
            try
            {
                // Null until set, or after ClearINTspectionMemoryStream.
                return INTspectionMemoryStream;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetLiveDataStream", ex);
            }
            return null;
        }

        //------------------------------------------------------

        public void ClearINTspectionMemoryStream()
        {
            try
            {
                // Releases only the reference; the stream is not disposed.
                INTspectionMemoryStream = null;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".ClearLiveDataStream", ex);
            }
        }

        //------------------------------------------------------
        //------------------------------------------------------

        public void SetDAODeviceSimpleTelegrams(int DeviceIndex)
        {
            try
            {
                // Telegram-based identification runs only for USB and BLE; any other connection
                // type leaves the device untouched.
                if ((ConnectTyp == EnumConnectTyp.ConnectUSB) || (ConnectTyp == EnumConnectTyp.ConnectBLE))
                {
                    DAODeviceRawData xDAORohdaten = daoFactory.GetDAORohdatenAtIndex(DeviceIndex);

                    // Values in registers 0, 1, 7 and 9 mark a known device. SetUpKnownDevice is
                    // async void, so this call returns at its first await and is not awaited here;
                    // that method handles its own failures.
                    if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(7).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(9).GetIsValue())
                    {
                        INTError.DatEintragen("Add Known Device " + DeviceIndex.ToString());
                        SetUpKnownDevice(DeviceIndex);
                    }
                    else if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(7).GetIsValue())
                    {
                        // With registers 0, 1 and 7 holding values but not 9, the second value of
                        // register 0 decides the path: nonzero leads to unknown-device setup, zero
                        // to old-ES setup.
                        if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue2() != 0)
                        {
                            INTError.DatEintragen("Add Unknown Device " + DeviceIndex.ToString());
                            SetUpUnknownDevice(DeviceIndex);
                        }
                        else
                        {
                            INTError.DatEintragen("Add Old ES " + DeviceIndex.ToString());
                            SetUpOldES(DeviceIndex);
                        }

                    }
                    else
                        INTError.DatEintragen("Not all Telegrams available " + DeviceIndex.ToString());
                }

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetDAODeviceSimpleTelegramsAvailable", ex);
            }
        }

        //------------------------------
        public void SetDAODeviceSimpleDemo(int DeviceIndex)
        {
            try
            {
                // Demo mode applies the same register checks as the telegram path but writes no
                // log entries. It does nothing unless registers 0, 1 and 7 all hold values.
                if (ConnectTyp == EnumConnectTyp.ConnectDemo)
                {
                    DAODeviceRawData xDAORohdaten = daoFactory.GetDAORohdatenAtIndex(DeviceIndex);
                    DAODeviceSimpleNew daoGeraet = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);
                    if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(7).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(9).GetIsValue())
                    {
                        SetUpKnownDevice(DeviceIndex);
                    }
                    else if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetIsValue() && xDAORohdaten.GetDiagnoseRegisterAtIndex(7).GetIsValue())
                    {
                        if (xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue2() != 0)
                        {
                            SetUpUnknownDevice(DeviceIndex);
                        }
                        else
                        {
                            SetUpOldES(DeviceIndex);
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetDAODeviceSimpleDemo", ex);
            }

        }
        //------------------------------

        public void SetDAODeviceSimpleDeviceSelection(int DeviceIndex)
        {
            try
            {
                // Device selection setup happens only over USB.
                if (ConnectTyp == EnumConnectTyp.ConnectUSB)
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);
                    SetUpDeviceSelection(DeviceIndex);

                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetDAODeviceSimpleDeviceSelection", ex);
            }
        }

        //-----------------------------

        private async void SetUpKnownDevice(int DeviceIndex)
        {
            try
            {
                // The raw register data and the device entry share DeviceIndex in daoFactory.
                DAODeviceRawData xDAORohdaten = daoFactory.GetDAORohdatenAtIndex(DeviceIndex);
                DAODeviceSimpleNew daoGeraet = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);

                // Register 1 supplies the serial number. Register 0 supplies both the Visu_ID (the
                // high byte of its first value) and the article number (derived from its second
                // value by GetArtHNr).
                daoGeraet.dAODevice.Seriennr = (int)xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetValue();
                daoGeraet.Visu_ID = Helpers.GetHighByte(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue1());
                daoGeraet.dAODevice.DeviceTyp = EnumDeviceTyp.DefinedDevice;
                int V_ArticelNr = Helpers.GetArtHNr(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue2());

                // Logs register 0's last raw message for tracing the Visu_ID and article number.
                INTError.LogEintragen("Byte fuer visuID + ArtikelNr: " + Helpers.Message2string(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage()));

                // Only article numbers 0 to 999 go through article, family and local-database
                // setup; outside that range FamArtikel is not set here.
                if ((V_ArticelNr >= 0) && (V_ArticelNr <= 999))
                {
                    SetArticelNr(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage(), V_ArticelNr, DeviceIndex);
                    SetFamArtikel(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage(), V_ArticelNr, DeviceIndex);

                    // The PTC defaults are assigned first, so a new device is both shown and
                    // stored with them; a stored entry overrides them below.
                    daoGeraet.dAODevice.Motortyp = EnumMotorTyp.PTC;
                    daoGeraet.dAODevice.HeissgasTyp = EnumEinzelTyp.PTC;
                    daoGeraet.dAODevice.OelTyp = EnumEinzelTyp.PTC;

                    LocalDatabase ldb = new LocalDatabase(intspectorImpl);
                    // Looks up the device in the local database by DP_ID, article number and
                    // serial number. When none is found, it is added with the PTC defaults and
                    // four empty text fields.
                    DAODevice storedDevice = ldb.getDevice(daoGeraet.dAODevice.DP_ID, V_ArticelNr, daoGeraet.dAODevice.Seriennr);

                    if (storedDevice == null)
                    {
                        ldb.addDevice(daoGeraet.dAODevice.DP_ID, V_ArticelNr, daoGeraet.dAODevice.Seriennr, EnumMotorTyp.PTC, EnumEinzelTyp.PTC, EnumEinzelTyp.PTC, "", "", "", "");
                    }
                    else
                    {
                        // A stored entry replaces the defaults with its saved types and its
                        // Bezeichnung, anlage, kunde and standort fields.
                        daoGeraet.dAODevice.Motortyp = storedDevice.Motortyp;
                        daoGeraet.dAODevice.HeissgasTyp = storedDevice.HeissgasTyp;
                        daoGeraet.dAODevice.OelTyp = storedDevice.OelTyp;
                        daoGeraet.dAODevice.Bezeichnung = storedDevice.Bezeichnung;
                        daoGeraet.dAODevice.anlage = storedDevice.anlage;
                        daoGeraet.dAODevice.kunde = storedDevice.kunde;
                        daoGeraet.dAODevice.standort = storedDevice.standort;
                    }
                }
                // The family codes A000 and S000 go to old-ES setup instead of being matched
                // against the diagnostic database.
                if (daoGeraet.FamArtikel != ("A000") && daoGeraet.FamArtikel != ("S000"))
                {

                    // Matching runs in four steps, each needing the result of the one before:
                    // family by FamArtikel, then device list, then family version, then parameter
                    // version.
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily = diagnosticDB.GetDeviceFamilyViaFamArtikel(daoGeraet.FamArtikel);
                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily != null)
                    {
                        // First tries an exact match by article number within the family and the
                        // app variant.
                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList = diagnosticDB.GetDevice(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).ArticleNr, daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID, appVariante);
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null)
                        {
                            // Fallback: any device of the family is used, and using it marks the
                            // device as restricted.
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList = diagnosticDB.GetDeviceViaFamID(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID, appVariante);
                            if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                            {
                                daoFactory.SetRestrictedDevice(DeviceIndex, true);
                            }
                        }
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                        {
                            // Looks up the family version by the device's version string.
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = diagnosticDB.GetDeviceFamilyVersion(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID, daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).DeviceVersion);
                            if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null)
                            {
                                // Sorted ascending by vonVersion, so the last entry has the
                                // highest start version and serves as the default.
                                List<DAODeviceFamilyVersions> listDAODeviceFamilyVersions = diagnosticDB.GetAllDeviceFamilyVersions(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID);
                                listDAODeviceFamilyVersions = listDAODeviceFamilyVersions.OrderBy(o => o.vonVersion).ToList();
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = listDAODeviceFamilyVersions[listDAODeviceFamilyVersions.Count - 1];
                                // Parsed with the invariant culture, so the dot is the decimal
                                // separator whatever the phone's language.
                                double DoubleVersion = Convert.ToDouble(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).DeviceVersion, CultureInfo.InvariantCulture);
                                Boolean found = false;

                                // Takes the first range where vonVersion <= version <= bisVersion.
                                // Example: with ranges 1.0–1.9 and 2.0–2.9, version "2.3" picks
                                // the second range, while "3.1" matches none.
                                foreach (DAODeviceFamilyVersions familyVersion in listDAODeviceFamilyVersions)
                                {
                                    if ((DoubleVersion >= familyVersion.vonVersion) && (DoubleVersion <= familyVersion.bisVersion))
                                    {
                                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = familyVersion;
                                        found = true;
                                        break;
                                    }
                                }

                                // When no range fits, the highest-starting version is used and the
                                // device is marked restricted, as in the device-list fallback.
                                if (!found)
                                {
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = listDAODeviceFamilyVersions[listDAODeviceFamilyVersions.Count - 1];

                                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions != null)
                                    {
                                        daoFactory.SetRestrictedDevice(DeviceIndex, true);
                                    }
                                }
                            }
                            if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions != null)
                            {
                                // Candidate parameter versions for this device, family version,
                                // DP_ID and Visu_ID; zero candidates leave dAOParaDeviceVersion as
                                // it was.
                                var paraDeviceVersions = diagnosticDB.GetAllPossibleDAOParaDeviceVersion(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList.Geraete_ID, daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions.FamVersion_ID, daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).Visu_ID);
                                if (paraDeviceVersions.Count == 1)
                                {
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion = paraDeviceVersions[0];
                                }
                                else if (paraDeviceVersions.Count > 1)
                                {
                                    // manchmal ist dann der Wert for dem ersten Start 0 , dann eine andere oder eine 0000 Datei muss gelesen werden

                                    int cnt = 0;
                                    // Waits for PE_Filenummer to leave "0". A ParaLesen command
                                    // with 926 is sent on iterations 0, 4, 8, 12 and 16, with a
                                    // 250 ms wait after each iteration. That gives at most 20
                                    // waits (about 5 s) and 5 commands. The loop ends early only
                                    // if PE_Filenummer changes during the waits.
                                    while (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODevice.PE_Filenummer == "0")
                                    {
                                        if (cnt % 4 == 0)
                                        {
                                            cC.sendLiveCommand(Helpers.KOMMANDO.ParaLesen, 926, 0);
                                        }
                                        // Task.Delay yields instead of blocking, so whoever called
                                        // SetUpKnownDevice continues while this waits.
                                        await Task.Delay(250);

                                        cnt++;
                                        if (cnt >= 20)
                                        { break; }
                                    }

                                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODevice.PE_Filenummer!="0")
                                    { 
                                        // Converts the file number into the ConfigFile_PE value
                                        // that the candidates carry; the first candidate with that
                                        // value is chosen.
                                        int FileTyp = Helpers.ConvertToConfigFilePE(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODevice.PE_Filenummer);

                                        foreach (DAOParaDeviceVersion item in paraDeviceVersions)
                                        {
                                            if (item.ConfigFile_PE == FileTyp)
                                            {
                                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion = item;
                                                break;
                                            }
                                        }

                                        // When no candidate matches the file type, the first
                                        // candidate is used.
                                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion == null)
                                        {
                                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion = paraDeviceVersions[0];
                                        }
                                    }
                                    else
                                    {
                                        // When the file number never arrives, the first candidate
                                        // is used.
                                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion = paraDeviceVersions[0];
                                    }

                                }
                            }
                        }
                    }

                    // Passes false if any of the four lookups is missing and true if all four are
                    // present.
                    if ((daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily == null) || (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null) || (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null) || (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion == null))
                    {
                        daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, false);
                    }
                    else
                    {
                        daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, true);

                        if (daoFactory.GetAktivesDAOGeraetSimple() == null)
                        {
                            // When no device is active yet, the one at index 0 becomes active.
                            daoFactory.SetAktivesDAOGeraetSimple(0);
                        }
                    }

                    // Set after matching whether or not it succeeded, so GetDataComplete reports
                    // that setup ran, not that the device was found in the database.
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).IsDataComplete = true;

                }
                else
                {

                    // FamArtikel A000 or S000 leads to old-ES setup.
                    SetUpOldES(DeviceIndex);
                }


            }
            catch (Exception ex)
            {
                // Because this method is async void, this catch is the only handler for its
                // exceptions, including those thrown after the await.
                INTError.ErrEintrag(TAG + ".SetUpKnownDevice", ex);
            }
        }


    }
}
