/*
 * Holds the shared state behind a device service session: the DAO factory with the device list,
 * the communication object, the diagnostic database and the settings for units, language and
 * access level. The constructor stores the settings, builds the file helper and the diagnostic
 * database, then calls Init, which creates the communication object, subscribes to its BLE data
 * and prepares a one-second dispatcher timer. A BLESignal change below -80 starts that timer, and
 * if the signal stays weak long enough a "LowRSSI" message is sent. For each live sample,
 * LogTelegrammsAsync feeds per-channel chart lists and buffers CSV lines that are written to a
 * file in batches. Other methods build article number and header strings from raw register values
 * and read or store sensor-type choices in a local database, keyed by DP_ID, article number and
 * serial number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Controls;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Devices;
using XamarinDatalayerPCL.Interfaces;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using Encoding = System.Text.Encoding;
using Application = Microsoft.Maui.Controls.Application;


namespace XamarinDatalayerPCL.Misc
{
    public partial class DataCentral
    {
        /// <summary>
        /// Prefix for every error-log entry; each catch block appends the method name to it.
        /// </summary>
        private readonly string TAG = "XamarinDatalayerPCL.Misc.DataCentral";

        /// <summary>
        /// Loaded from diagnosticDB on the first LogTelegrammsAsync call and then kept for the
        /// lifetime of this object.
        /// </summary>
        private List<StatusUniversell> statusUniversell;
        /// <summary>
        /// Channels written per log line, in column order; LogTelegrammsAsync reloads them when the
        /// active device's DP_ID changes.
        /// </summary>
        private List<LogInfo> infos;

        /// <summary>
        /// Buffer for slow-mode chart points: the row is the sample slot DiagrammZähler (0..19) and
        /// the column is LogInfo.PositionInListe - 1. Each row is flushed to the live-data lists
        /// once all 20 rows are filled.
        /// </summary>
        private readonly DiagrammValues[,] diagrammFeld = new DiagrammValues[20, 20];

        public int Offset { get; set; }
        /// <summary>
        /// Read and written only through GetConnectTyp and SetConnectTyp.
        /// </summary>
        private EnumConnectTyp ConnectTyp;
        /// <summary>
        /// True while the low-signal countdown runs, so further BLESignal changes do not restart
        /// the countdown.
        /// </summary>
        bool TimerRunning;

        /// <summary>
        /// AktuellesGeraet is the device index LogTelegrammsAsync uses for values and chart lists.
        /// DiagrammZähler is the next slot row in diagrammFeld.
        /// </summary>
        int AktuellesGeraet, DiagrammZähler;

        /// <summary>
        /// Owns the device list and the active device index; Init and ResetDAOFactory replace it
        /// with a fresh, empty factory.
        /// </summary>
        public DAO.DAOFactory daoFactory;


        /// <summary>
        /// "default" is handled like English by GetLanguageCode. Changing this after construction
        /// does not rebuild diagnosticDB; SetISQLConnectionImpl does that.
        /// </summary>
        private string _ActiveLanguage = "default";
        public string ActiveLanguage
        {
            get => _ActiveLanguage;
            set => _ActiveLanguage = value;
        }


        public CentralCommunication cC;
        public ISQLConnectionService intspectorImpl;
        public DiagnosticDatabase diagnosticDB;

        /// <summary>
        /// Static, so every DataCentral instance shares the same USB link and file helper; each new
        /// instance overwrites fh.
        /// </summary>
        public static ICommUSB comm;
        public static FileHelper fh;

        public bool BLE_disconnected;

        /// <summary>
        /// Count of CSV lines buffered in logString since the last file write; reset to 0 on each
        /// write.
        /// </summary>
        public int LineCounter;

        private bool isSetToRootPage = false;

        public static IFileHelperService fileHelper;

        /// <summary>
        /// Only stored and returned here; nothing in this class changes it on its own.
        /// </summary>
        private int bleReconnectCounter;
        public int BleReconnectCounter
        {
            get => bleReconnectCounter;
            set => bleReconnectCounter = value;
        }

        /// <summary>
        /// Created in Init on the application dispatcher, so its Tick handler runs on the UI
        /// thread.
        /// </summary>
        private IDispatcherTimer DataCenterDispatcherTimer;

        /// <summary>
        /// Order matters: ActiveLanguage must be set before SetISQLConnectionImpl, because the
        /// diagnostic database is created with that language. Init comes last because it needs
        /// accessLevel for CentralCommunication.
        /// </summary>
        public DataCentral(int variante, int _accessLevel, string AppPfad, string language, ISQLConnectionService sQLConnectionService, IFileHelperService fileHelperService)
        {
            try
            {
                Offset = 0;
                appVariante = variante;
                accessLevel = _accessLevel;
                ActiveLanguage = language;
                fh = new FileHelper(AppPfad, fileHelperService);
                SetISQLConnectionImpl(sQLConnectionService);
                Init();
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so a failed step leaves a partly set-up object.
                // For example, daoFactory stays null if Init never ran.
                INTError.ErrEintrag(TAG + ".DataCentral", ex);
            }
        }


        /// <summary>
        /// Can be called again to reset the session. Each call creates a new, empty DAOFactory and
        /// a new CentralCommunication, so any device list held before is gone.
        /// </summary>
        public void Init()
        {
            try
            {

                daoFactory = new DAOFactory();
                if (cC != null)
                {
                    cC.BLEData.PropertyChanged -= BLEData_PropertyChanged;
                    cC = null;
                }
                // A reset stops the old low-signal countdown; the next weak reading starts the new
                // timer.
                DataCenterDispatcherTimer?.Stop();
                TimerRunning = false;
                cC = new CentralCommunication(this, accessLevel);
                // Drives the low-signal watch; only changes to the "BLESignal" property are acted
                // on.
                cC.BLEData.PropertyChanged += BLEData_PropertyChanged;

                AktuellesGeraet = 0;
                // Depends on Application.Current being set; if it is not, the exception is logged
                // and the timer stays null.
                DataCenterDispatcherTimer = Application.Current.Dispatcher.CreateTimer();
                // Runs once per second after BLEData_PropertyChanged has started it with
                // _TimeWithLowRSSI = 5. Each tick that is still below -80 counts down 5→4→…→0, and
                // the following tick sends "LowRSSI", so the message comes on about the sixth
                // consecutive weak tick. Any tick at -80 or above cancels the countdown without a
                // message.
                DataCenterDispatcherTimer.Tick += (s, e) =>
                {
                    if (cC.BLEData.BLESignal < -80)
                    {
                        if (_TimeWithLowRSSI > 0)
                        {
                            _TimeWithLowRSSI--;
                            // Start is called again on an already running timer, which keeps it
                            // ticking at the same interval.
                            DataCenterDispatcherTimer.Start();
                        }
                        else
                        {
                            TimerRunning = false;
                            // Sent through MessagingCenter with this instance as sender;
                            // subscribers listening for "LowRSSI" react to it.
                            MessagingCenter.Send(this, "LowRSSI");
                            DataCenterDispatcherTimer.Stop();
                        }
                    }
                    else
                    {
                        // The signal has recovered: clearing TimerRunning lets the next weak
                        // reading start a fresh five-step countdown.
                        TimerRunning = false;
                        DataCenterDispatcherTimer.Stop();
                    }
                };
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".Init", ex);
            }
        }


        /// <summary>
        /// Only the value 1 selects Fahrenheit; 0 and every other value select Celsius. The setting
        /// is stored in the static Helpers.isFahrenheit, so it applies app-wide.
        /// </summary>
        public void SetEinheit(int isFahrenheitp)
        {
            if (isFahrenheitp == 1)
            {
                Helpers.isFahrenheit = true;
            }
            else
            {
                Helpers.isFahrenheit = false;
            }
        }

        public bool GetIsFeahrenheit()
        {
            return Helpers.isFahrenheit;
        }

        //PSI-Einheiten = true

        //bar = false

        public void SetPressure(bool isPSIp)
        {
            // Stored in isPSI: true means PSI and false means bar.
            isPSI = isPSIp;
        }

        public void SetAccessLevel(int level)
        {
            try
            {
                accessLevel = level;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".ChangeAccessLevel", ex);
            }
        }

        public int GetAccessLevel()
        {
            int result = 0;
            try
            {
                // Maps the stored level to an odd number, for example 0 → 1, 1 → 3, 2 → 5. This
                // does not return what SetAccessLevel received.
                result = accessLevel * 2 + 1;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetAccessLevel", ex);
            }

            return result;
        }

        public bool GetIsSetToRootPage()
        {
            try
            {
                return isSetToRootPage;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".IsSetToRootPage", ex);
            }
            return false;
        }
        public void SetIsSetToRootpage(bool value)
        {
            try
            {
                this.isSetToRootPage = value;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetIsSetToRootpage", ex);
            }

        }
        /// <summary>
        /// Discards all device entries and the active device index held by the old factory.
        /// </summary>
        public void ResetDAOFactory()
        {
            try
            {
                this.daoFactory = new DAOFactory();
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".ResetDAOFactory", ex);
            }

        }

        /// <summary>
        /// Replaces diagnosticDB with a new instance in the current ActiveLanguage; the old
        /// instance is not closed here.
        /// </summary>
        public void SetISQLConnectionImpl(ISQLConnectionService impl)
        {
            try
            {
                intspectorImpl = impl;
                this.diagnosticDB = new DiagnosticDatabase(this.intspectorImpl, this.ActiveLanguage);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetISQLConnectionImpl", ex);
            }
        }
        /// <summary>
        /// Switches text lookups to English. Nothing here switches back; calling
        /// SetISQLConnectionImpl rebuilds the database with ActiveLanguage.
        /// </summary>
        public void ChangeLanguageForPDF()
        {
            this.diagnosticDB = new DiagnosticDatabase(this.intspectorImpl, "en");

        }
        public void CloseISQLConnectionImpl()
        {
            try
            {
                // Throws (and is logged) if diagnosticDB was never created.
                diagnosticDB.Close();
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".CloseISQLConnectionImpl", ex);
            }
        }

        public void SetIConn(ICommUSB pcomm)
        {
            try
            {
                // Writes the static comm, so the new link replaces the old one for every instance.
                comm = pcomm;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetIConn", ex);
            }
        }
        /// <summary>
        /// Called once per live sample. It appends one semicolon-separated line (time, then one
        /// value per LogInfo) to logString and feeds each channel's chart list, either directly or
        /// through diagrammFeld. Every 16 lines it appends the buffer to the CSV file, writing a
        /// header first if the file does not exist. timcounter is the sample count and timeraster
        /// the sample interval in milliseconds, used for the chart's time label.
        /// </summary>
        public void LogTelegrammsAsync(string pathName, string activeLogFile, long timcounter, int timeraster)
        {
            try
            {

                // If there is no active device this throws; the exception is logged and nothing is
                // written for this sample.
                DAODevice actDevice = GetActiveDAODeviceSimple().dAODevice;
                // Comparing against old_DPID before updating it means the channel list is reloaded
                // only on the first call or when a different device type is active.
                if (infos == null || old_DPID != actDevice.DP_ID)
                {
                    infos = diagnosticDB.GetLogInfoObjects(GetActiveDAODeviceSimple().dAODevice.DP_ID, GetActiveDAODeviceSimple().Visu_ID);
                }
                if (statusUniversell == null)
                {
                    statusUniversell = diagnosticDB.GetStatusUniversellObj();
                }
                string tmps = "";
                old_DPID = actDevice.DP_ID;
                // Wall-clock time with optional tenths of a second, for example 14:03:27.5;
                // trailing zero fractions are dropped by the "F" specifier.
                tmps = DateTime.Now.ToString("HH:mm:ss.F") + ";";

                string diagrammtimename;
                bool fastcounter = true;
                long timspan;
                // Whole seconds since the start: timcounter 120 at 1000 ms gives "120s", and
                // timcounter 3 at 500 ms gives "1s".
                timspan = timcounter * timeraster / 1000;
                // From sample 600 on, the label switches to minutes and points are buffered. For
                // example, timcounter 600 at 1000 ms gives 600 / 60 = "10min".
                if (timcounter > 599)
                {
                    timspan /= 60;
                    diagrammtimename = timspan.ToString() + "min";
                    fastcounter = false;
                }
                else
                {
                    diagrammtimename = timspan.ToString() + "s";
                }

                foreach (LogInfo info in infos)
                {
                    // Value of this channel taken from the current telegram of device
                    // AktuellesGeraet.
                    double value = GetIDTelegrammPart(AktuellesGeraet, info);
                    tmps += (value).ToString() + ";";


                    // ohne das IF kann es passieren, das bestimmte Einträge nicht bestimmt sind oder garnicht mehr existieren, 
                    // ein Grund wäre ein PCB-Defekt wegen der Bluetoothantenne im Messgerät oder ein Comm-Error alà wir haben einen Pushbutton, brauchen den aber nicht
                    // ungeprüfte Grenzen
                    if (info.PositionInListe < 20)
                    {
                        // Only positions 1..19 have a chart list and diagrammFeld column; position
                        // n goes to list index n - 1.
                        if (fastcounter == true)
                        {
                            daoFactory.GetDAOGeraetSimpleAtIndex(AktuellesGeraet).liveData.werte.ElementAt(info.PositionInListe - 1).Add(new XamarinDatalayerPCL.DAO.DiagrammValues(diagrammtimename, value));
                            // Set to -1 so the increment after the loop brings it back to 0. While
                            // in fast mode, slot 0 is always the next slot once slow mode starts.
                            DiagrammZähler = -1;
                        }
                        else
                        {
                            // In slow mode points are held back instead of added one by one, and
                            // only this row is filled for this sample.
                            diagrammFeld[DiagrammZähler, info.PositionInListe - 1] = new XamarinDatalayerPCL.DAO.DiagrammValues(diagrammtimename, value);
                        }
                    }
                }
                // After 20 slow-mode samples (slots 0..19) all buffered rows are added to the
                // chart lists in time order, then filling starts again at slot 0.
                if (++DiagrammZähler > 19)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        foreach (LogInfo info in infos)
                        {
                            if (info.PositionInListe < 20)
                            {
                                // Adds the stored point for every slot of this column, one by one.
                                daoFactory.GetDAOGeraetSimpleAtIndex(AktuellesGeraet).liveData.werte.ElementAt(info.PositionInListe - 1).Add(diagrammFeld[i, info.PositionInListe - 1]);
                            }
                        }
                    }
                    DiagrammZähler = 0;
                }

                // CRLF line ending for the CSV file.
                tmps += "\r\n";

                LineCounter++;
                logString += tmps;

                // The file is appended to only when more than 15 lines are buffered, so up to 15
                // samples exist only in memory between writes.
                if (LineCounter > 15)
                {
                    // The header is written only when the file is new, using the same channel
                    // order as the data columns.
                    if (!fh.RENTADEX_FileExists("_data", pathName, activeLogFile))
                    {
                        tmps = "\"Zeit[s]\";";
                        foreach (LogInfo info in infos)
                        {
                            // Column title is the translated channel name, followed by the unit in
                            // square brackets when Einheit_ID is not 0, for example
                            // "Temperature[°C]".
                            tmps += "\"" + GetLocalizedString(info.Uebersetzungs_ID);
                            if (info.Einheit_ID != 0)
                            {
                                tmps += "[" + IdUnitToUnitText(info.Einheit_ID, GetActualDevice()) + "]";
                            }
                            tmps += "\";";
                        }
                        tmps += "\r\n";

                        fh.RENTADEX_Write("_data", pathName, activeLogFile, tmps);
                    }
                    // The buffer is copied and cleared before writing, so the next sample starts
                    // with an empty buffer.
                    var filestring = logString;
                    logString = "";
                    LineCounter = 0;
                    fh.RENTADEX_Write("_data", pathName, activeLogFile, filestring);
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".LogTelegrammsAsync", ex);
            }
        }




        /// <summary>
        /// Remaining one-second ticks before "LowRSSI" is sent; set to 5 each time a countdown
        /// starts.
        /// </summary>
        int _TimeWithLowRSSI = 0;

        // Compact GUI
        private MemoryStream LiveDataStream;
        private MemoryStream INTspectionMemoryStream;
        /// <summary>
        /// Starts the low-signal countdown when BLESignal drops below -80 and no countdown is
        /// running. Ending the countdown or sending the message is left to the timer's Tick handler
        /// from Init.
        /// </summary>
        private void BLEData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "BLESignal")
                {
                    if (cC.BLEData.BLESignal < -80 && TimerRunning == false)
                    {
                        TimerRunning = true;
                        // Number of weak ticks that are tolerated before the warning; see the Tick
                        // handler for the resulting timing.
                        int maxTimetoWaitLowConnection = 5;
                        _TimeWithLowRSSI = maxTimetoWaitLowConnection;
                        DataCenterDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                        DataCenterDispatcherTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".BLEData_PropertyChanged", ex);
            }

        }

        // bestimmt ob mit passkey oder ohne verbunden wird, oder gar nicht verbunden wird, also nur ausgelesen wird: Basics
        public EnumConnectTyp GetConnectTyp()
        {
            return ConnectTyp;
        }

        /// <summary>
        /// Plain assignment; the try/catch only logs.
        /// </summary>
        public void SetConnectTyp(EnumConnectTyp connectTyp)
        {
            try
            {
                this.ConnectTyp = connectTyp;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetConnectTyp", ex);
            }
        }

        // Teil des Mobilebetriebs, in der GeräteListe wird das aktive im Augenblick verbundene Gerät markiert
        public int GetActualDevice()
        {
            // Stays -1 if the factory call fails, for example when daoFactory is null.
            int result = -1;
            try
            {
                result = daoFactory.GetAktivesGeraetIndex();
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetActualDevice", ex);
            }

            return result;
        }

        public int GetVisuID(int GeräteIndex)
        {
            int result = 0;
            try
            {
                // The check uses the active device, not GeräteIndex: when no device is active the
                // result is -1 for any index.
                if (daoFactory.GetAktivesGeraetIndex() == -1) return -1;
                result = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAOParaDeviceVersion.VISU_ID;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".getVisu", ex);
            }
            return result;
        }

        /// <summary>
        /// Keeps the index used by LogTelegrammsAsync in step with the factory's active device;
        /// SetAktuellesGeraet does the same.
        /// </summary>
        public void SetActualDevice(int aktuellesGeraet)
        {
            try
            {
                AktuellesGeraet = aktuellesGeraet;
                daoFactory.SetAktivesDAOGeraetSimple(aktuellesGeraet);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetActualDevice", ex);
            }
        }

        /// <summary>
        /// Builds ArticleNr as "&lt;prefix&gt; &lt;family letter&gt; &lt;3-digit main number&gt;
        /// &lt;P|S&gt;&lt;3-digit suffix&gt;" and sets DP_ID from byteExtra[1]. For example,
        /// register 9 value2 = 5, byteExtra[1] = 49, hauptnr = 12 and value1 = 10003 give "5 A 012
        /// P003". Without a valid register 9 the result is "xx A 012 XXX". Any earlier ArticleNr is
        /// overwritten.
        /// </summary>
        public void SetArticelNr(byte[] byteExtra, int hauptnr, int GeräteIndex)
        {
            try
            {
                // get process-ID 
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = "xx ";
                // Value2 of register 9 becomes the prefix only when the register holds a value and
                // value2 is above 0; otherwise "xx " stays.
                if (daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetIsValue() && daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue2() > 0)
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = Convert.ToString(daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue2()) + " ";
                }

                // 49, 50, 51 and 54 are the ASCII codes of the characters '1', '2', '3' and '6'.
                if (byteExtra[1] == 49) // Symbol 1
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + "A ";
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 1;
                }
                else if (byteExtra[1] == 50) //Symbol 2
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + "R ";
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 2;
                }
                else if (byteExtra[1] == 51) ///Symbol 3
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + "S ";
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 3;
                }
                else if (byteExtra[1] == 54) ///Symbol 6
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + "A ";
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 6;
                }
                else
                {
                    // Unrecognised symbols are marked with "X" and DP_ID 99.
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + "X ";
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 99;
                }

                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr = hauptnr;
                // Left-pads to three digits (7 → "007", 42 → "042"); four or more digits are left
                // as they are.
                var str = Convert.ToString(hauptnr);
                if (str.Length == 1)
                {
                    str = "00" + str;
                }
                else if (str.Length == 2)
                {
                    str = "0" + str;
                }

                if (daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetIsValue() == true)
                {
                    string str2;
                    // Values above 9999 carry 10000 as a flag: it is subtracted and " P" is used,
                    // otherwise " S". The rest is padded to three digits the same way as the main
                    // number.
                    if (daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue1() > 9999) /// register 9A: für TC32
                    {
                        str2 = Convert.ToString(daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue1() - 10000);
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + str + " P";
                    }
                    else
                    {
                        str2 = Convert.ToString(daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue1()); /// register 9A: für TC31
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + str + " S";
                    }
                    if (str2.Length == 1)
                    {
                        str2 = "00" + str2;
                    }
                    else if (str2.Length == 2)
                    {
                        str2 = "0" + str2;
                    }
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + str2;
                }
                else
                {
                    // Without a register 9 value the suffix becomes " XXX".
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr + str + " XXX";
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetArticelNr", ex);
            }
        }

        /// <summary>
        /// Builds FamArtikel as family letter plus 3-digit main number, for example byteExtra[1] =
        /// 50 and hauptnr = 7 give "R007". It also sets DP_ID and Artikelnr with the same mapping
        /// as SetArticelNr.
        /// </summary>
        public void SetFamArtikel(byte[] byteExtra, int hauptnr, int GeräteIndex)
        {
            try
            {

                // Runs only once per device entry: after FamArtikel has a value, later calls
                // change nothing, not even DP_ID.
                if (this.daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel == null)
                {
                    if (byteExtra[1] == 49) // Symbol 1
                    {
                        // FamArtikel is null here, and concatenating null with "A" yields "A".
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + "A";
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 1;
                    }
                    else if (byteExtra[1] == 50) //Symbol 2
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + "R";
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 2;
                    }
                    else if (byteExtra[1] == 51) ///Symbol 3
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + "S";
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 3;
                    }
                    else if (byteExtra[1] == 54) ///Symbol 6
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + "A";
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 6;
                    }
                    else
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + "X";
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID = 99;
                    }

                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr = hauptnr;
                    var str = Convert.ToString(hauptnr);
                    if (str.Length == 1)
                    {
                        str = "00" + str;
                    }
                    else if (str.Length == 2)
                    {
                        str = "0" + str;
                    }
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).FamArtikel + str;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetFamArtikel", ex);
            }
        }

        public string GetArticelNr(int GeräteIndex)
        {
            string result = "";
            try
            {
                result = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetArticelNr", ex);
            }
            return result;
        }

        public string GetArticelName(int GeräteIndex)
        {
            string result = "";
            try
            {
                result = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleName;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetArticelName", ex);
            }
            return result;
        }

        public void SetArticelName(string artikelName, int GeräteIndex)
        {
            try
            {
                this.daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleName = artikelName;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetArticelName", ex);
            }
        }

        /// <summary>
        /// The serial number is read from diagnosis register 1 of the device at GeräteIndex.
        /// </summary>
        public long GetSerialNumber(int GeräteIndex)
        {
            try
            {
                // -1 is returned when no device is active, whatever index is passed; -1 is also
                // the result after a logged error.
                if (daoFactory.GetAktivesGeraetIndex() == -1) return -1;
                return daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(1).GetValue();
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetSerialNumber", ex);
            }
            return -1;
        }

        public void SetArticelNameHeader(string artikelName, int GeräteIndex)
        {
            try
            {
                this.daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNameHeader = artikelName;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetArticelNameHeader", ex);
            }
        }

        public string GetArticelNameHeader(int GeräteIndex)
        {
            string result = "";
            try
            {
                // -1 is the "no device" index, answered with an empty header instead of a lookup.
                if (GeräteIndex == -1)
                {
                    return "";
                }

                result = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNameHeader;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + "GetArticelNameHeader.", ex);
            }
            return result;
        }

        /// <summary>
        /// Chooses the header text by serial-number kind. Engineering samples show the raw
        /// serialNumber. The regular, customer and description kinds show the device's Bezeichnung
        /// if set, otherwise the localized "b_SerialNumber" label plus ": " and the number.
        /// NonVisible clears the header. A value not listed here leaves the header unchanged.
        /// </summary>
        public void SetSerialNumberHeader(string serialNumber, int GeräteIndex, EnumSerialNumber SerialNumberEnum)
        {
            try
            {
                switch (SerialNumberEnum)
                {
                    case EnumSerialNumber.EngineeringSample:
                        this.daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).SerialNumberHeader = serialNumber;
                        break;
                    case EnumSerialNumber.Regular:
                    case EnumSerialNumber.CostumerSerialNumber:
                    case EnumSerialNumber.DeviceDescription:
                        if (string.IsNullOrEmpty(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Bezeichnung))
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).SerialNumberHeader = GetLocalizedString("b_SerialNumber") + ": " + serialNumber;
                        else
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).SerialNumberHeader = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Bezeichnung;
                        break;
                    case EnumSerialNumber.NonVisible:
                        daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).SerialNumberHeader = "";
                        break;
                }

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetSerialNumberHeader", ex);
            }
        }

        /// <summary>
        /// Same -1 guard as GetArticelNameHeader.
        /// </summary>
        public string GetSerialNumberHeader(int GeräteIndex)
        {
            string result = "";
            try
            {
                if (GeräteIndex == -1)

                {
                    return "";
                }

                result = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).SerialNumberHeader;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + "GetSerialNumberHeader.", ex);
            }
            return result;
        }

        // erkennt aufgrund eines gesetzten Bits von Register 180 das ES-Device.
        public bool isESDevice(int GeräteIndex)
        {
            // True only when ArticleNr contains neither "A 000" nor "S 000" and register 180 of
            // the device's raw data reports a value. Any error, such as a null ArticleNr, gives
            // false.
            bool result = false;
            try
            {
                bool will_return = false;

                bool bit180 = false;
                bool isEntwicklung = true;
                string artnr = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).ArticleNr;
                // These substrings match the family letter followed by a main number of 0 as built
                // by SetArticelNr, for example "5 A 000 S012".
                if (artnr.Contains("A 000") || artnr.Contains("S 000"))
                {
                    isEntwicklung = false;
                }

                /// Bit 3 im Diagnoseregister 180 muss für das ES gesetzt sein.
                bit180 = daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODeviceRawData.GetDiagnoseRegisterAtIndex(180).GetIsValue();

                will_return = (isEntwicklung && bit180);
                result = will_return;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".isESDevice", ex);
            }

            return result;
        }

        /// <summary> Funktion SetSensorTyp 
        /// Setzt Einstellungen für den Typ der eingesetzten Heißgassensorik, des Öl-Premix-Sensors und des Motorschutzes
        /// in die statische Variable für 
        /// </summary>
        /// <param name="typ">einzustellende Regelkreistypwerte </param>
        /// <param name="sensor">Welcher Sensor</param>
        public void SetSensorTyp(int Typ, int Sensor, int GeräteIndex)
        {
            // Sensor 1 is hot gas, 2 is motor and 3 is oil. The choice is set on the in-memory
            // device and also stored in the local database under DP_ID, Artikelnr and the serial
            // number cast to int. Other Sensor values store nothing.
            try
            {
                long serialNumber;
                serialNumber = GetSerialNumber(GeräteIndex);

                LocalDatabase lD = new LocalDatabase(this.intspectorImpl);
                // Only long.MaxValue skips storing; the -1 that GetSerialNumber returns without an
                // active device is used as a key like any other number.
                if (serialNumber != long.MaxValue)
                {
                    switch (Sensor)
                    {
                        case 2:
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Motortyp = (EnumMotorTyp)Typ;
                            lD.setMotorTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber, (EnumMotorTyp)Typ);
                            break;
                        case 1:
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.HeissgasTyp = (EnumEinzelTyp)Typ;
                            lD.setHeissgasTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber, (EnumEinzelTyp)Typ);
                            break;
                        case 3:
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.OelTyp = (EnumEinzelTyp)Typ;
                            lD.setOelTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber, (EnumEinzelTyp)Typ);
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetSensorTyp", ex);
            }
        }

        /// <summary> Funktion GetSensorTyp 
        /// liest Einstellungen für den Typ der eingesetzten Heißgassensorik, des Öl-Premix-Sensors und des Motorschutzes
        /// aus der statischen Variable für 
        /// </summary>
        /// <param name="typ">einzustellende Regelkreistypwerte </param>
        /// <param name="sensor">Welcher Sensor</param>
        public int GetSensorTyp(int Sensor, int GeräteIndex)
        {
            // Mirrors SetSensorTyp: reads the stored type for the same key and also copies it onto
            // the in-memory device. It returns 0 for an unknown Sensor value, a skipped serial
            // number or after a logged error.
            int result = 0;
            try
            {
                long serialNumber;
                serialNumber = GetSerialNumber(GeräteIndex);

                LocalDatabase lD = new LocalDatabase(this.intspectorImpl);
                if (serialNumber != long.MaxValue)
                {
                    switch (Sensor)
                    {
                        case 2:
                            result = lD.getMotorTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber);
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Motortyp = (EnumMotorTyp)result;
                            break;
                        case 1:
                            result = lD.getHeissgasTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber);
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.HeissgasTyp = (EnumEinzelTyp)result;
                            break;
                        case 3:
                            result = lD.getOelTyp(daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.DP_ID, daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.Artikelnr, (int)serialNumber);
                            daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODevice.OelTyp = (EnumEinzelTyp)result;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetSensorTyp", ex);
            }

            return result;
        }

        /// <summary>
        /// Writes only for an index inside the factory's device list; -1 and out-of-range indexes
        /// are ignored without logging.
        /// </summary>
        public void SetDeviceID(int GeräteID, int GeräteIndex)
        {
            try
            {
                if ((GeräteIndex < this.daoFactory.GetDAOGeraeteAnzahl()) && GeräteIndex != -1)

                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).Device_ID = GeräteID;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetDeviceID", ex);
            }
        }
        /// <summary>
        /// Same effect as SetActualDevice.
        /// </summary>
        public void SetAktuellesGeraet(int aktuellesGeraet)
        {
            try
            {
                AktuellesGeraet = aktuellesGeraet;
                this.daoFactory.SetAktivesDAOGeraetSimple(aktuellesGeraet);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".SetAktuellesGeraet", ex);
            }
        }

        // Localized String holen, ersetzt durch Text-11-Wert. falls ein key nicht gefunden wurde, der key ist das interne string-resource, der key wird direkt zurückgegeben.
        public string GetLocalizedString(string key)
        {
            // A null key returns null. An error during lookup returns the key itself, so the
            // caller still gets visible text.
            try
            {

                if (key != null)
                {
                    // In stored texts "||" marks a line break and ">>" a tab; both are expanded
                    // here for display.
                    return (this.diagnosticDB.GetLocalizedStringDictionary(key).Replace("||", Environment.NewLine).Replace(">>", "\t"));
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetLocalizedString", ex);
            }

            return key;
        }



        /// <summary>
        /// Maps a culture name to a two-digit language code by its first two letters, for example
        /// "de-DE" gives "00". English, "default", "cs" and every unlisted language give "10". A
        /// name shorter than two characters (other than "default") makes Substring throw, so the
        /// logged result is null; a null name also gives null.
        /// </summary>
        public string GetLanguageCode(string Language)
        {
            string result = null;
            try
            {
                if (Language == "default" || Language.Substring(0, 2) == "en")
                {
                    result = "10";
                }
                else if (Language.Substring(0, 2) == "de")
                {
                    result = "00";
                }
                else if (Language.Substring(0, 2) == "es")
                {
                    result = "40";
                }
                else if (Language.Substring(0, 2) == "fr")
                {
                    result = "20";
                }
                else if (Language.Substring(0, 2) == "it")
                {
                    result = "70";
                }
                else if (Language.Substring(0, 2) == "ko")
                {
                    result = "99";
                }
                else if (Language.Substring(0, 2) == "pt")
                {
                    result = "80";
                }
                else if (Language.Substring(0, 2) == "ru")
                {
                    result = "60";
                }
                else if (Language.Substring(0, 2) == "tr")
                {
                    result = "50";
                }
                else if (Language.Substring(0, 2) == "zh")
                {
                    result = "30";
                }
                else if (Language.Substring(0, 2) == "cs")
                {
                    result = "10";
                }
                else
                {
                    result = "10";
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetLanguageCode", ex);
            }

            return result;
        }

        // gibt das zurzeit verbundene Messgerät zurück
        public DAODeviceSimpleNew GetActiveDAODeviceSimple()
        {
            // Returns null when the factory is missing or its call fails; callers such as
            // LogTelegrammsAsync then fail on .dAODevice and log that error.
            DAODeviceSimpleNew daoDeviceSimpleNew = null;
            try
            {
                daoDeviceSimpleNew = daoFactory.GetAktivesDAOGeraetSimple();
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG + ".GetActiveDAODeviceSimple", ex);
            }

            return (daoDeviceSimpleNew);
        }
    }
}
