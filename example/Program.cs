// Plays the app's part: sets up the dispatcher stand-in and an Application, hands DataCentral the
// app's database and file services, loads a catalogue and a connected device from plain data
// files and prints what DataCentral makes of them.
// Usage: dotnet run --project example -- <catalogue file> <device file> [language]
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using SQLite;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Interfaces;
using XamarinDatalayerPCL.Misc;
using XamarinDatalayerPCL.Stubs;

/// <summary>
/// Serves DataCentral as both its SQLite connection source and its file helper, so both databases
/// and any appended files sit under one scratch directory.
/// </summary>
class AppFiles : ISQLConnectionService, IFileHelperService
{
  public readonly string Dir;
  public AppFiles(string dir)
  {
    Dir = dir;
    // Wiping the directory first makes every run start with empty databases, so catalogue rows are
    // not inserted twice and devices stored earlier do not show up.
    if (Directory.Exists(dir)) Directory.Delete(dir, true);
    Directory.CreateDirectory(dir);
  }
  /// <summary>
  /// Each connection is opened on first request and then kept, so LoadCatalogue and every later
  /// caller of GetDiagnosticConnection on this object share one connection to diagnostic.db.
  /// </summary>
  SQLiteConnection diagnostic, local;
  public SQLiteConnection GetDiagnosticConnection() => diagnostic ??= new SQLiteConnection(Path.Combine(Dir, "diagnostic.db"));
  public SQLiteConnection GetLocalConnection() => local ??= new SQLiteConnection(Path.Combine(Dir, "local.db"));
  public bool FileExists(string path) => File.Exists(path);
  public void AppendText(string path, string text)
  {
    // Creating the parent folder first lets a caller append to a file in a folder that does not
    // exist yet; File.AppendAllText then creates the file if needed.
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.AppendAllText(path, text);
  }
}

class DataFileException : Exception
{
  /// <summary>
  /// The message names the file and the one-based line, so Main can print where the input went
  /// wrong.
  /// </summary>
  public DataFileException(string file, int line, string message) : base($"{file}, line {line}: {message}") { }
}

static class Program
{
  /// <summary>
  /// Exit codes: 2 for a wrong command line, 1 when an input file cannot be read or parsed, 0 after
  /// Run; exceptions thrown inside Run are not caught here.
  /// </summary>
  static int Main(string[] args)
  {
    if (args.Length < 2)
    {
      Console.Error.WriteLine("usage: dotnet run --project example -- <catalogue file> <device file> [language]");
      return 2;
    }
    var files = new AppFiles(Path.Combine(Path.GetTempPath(), "datalayer-example"));
    string version;
    List<string[]> registers, errors;
    try
    {
      LoadCatalogue(args[0], files);
      (version, registers, errors) = ReadDevice(args[1]);
    }
    catch (Exception ex) when (ex is IOException || ex is DataFileException || ex is UnauthorizedAccessException)
    {
      Console.Error.WriteLine("Cannot read the input: " + ex.Message);
      return 1;
    }
    Run(files, version, registers, errors, args.Length > 2 ? args[2] : "en");
    return 0;
  }

  /// <summary>
  /// Fills a fresh diagnostic database from the catalogue file through the library's table classes.
  /// </summary>
  static void LoadCatalogue(string path, AppFiles files)
  {
    var db = files.GetDiagnosticConnection();
    // Every catalogue table is created up front, so a table the file has no rows for still exists
    // and reads from it find nothing instead of a missing table.
    foreach (var t in new[] { typeof(DAODeviceList), typeof(DAODeviceFamily), typeof(DAODeviceFamilyVersions), typeof(DAOParaDeviceVersion), typeof(LogInfo), typeof(StatusUniversell), typeof(TelegrammInfo), typeof(PDFInfo), typeof(DAOParaFormat), typeof(Fehlerliste), typeof(FehlerFreierWert), typeof(Uebersetzung) })
      db.CreateTable(t);
    int n = 0;
    foreach (string line in File.ReadLines(path))
    {
      n++;
      // The '#' test runs on the untrimmed line, so '  # note' is not a comment and fails as an
      // unknown table.
      if (line.Trim() == "" || line.StartsWith("#")) continue;
      string[] parts = line.Split(';');
      // The first field names a class in XamarinDatalayerPCL.DBs of the library's assembly,
      // matched by exact case; for example 'LogInfo;DP_ID=3' makes a LogInfo row.
      Type table = typeof(LogInfo).Assembly.GetType("XamarinDatalayerPCL.DBs." + parts[0].Trim())
        ?? throw new DataFileException(path, n, $"unknown table '{parts[0]}'");
      object row = Activator.CreateInstance(table);
      foreach (string cell in parts.Skip(1))
      {
        int eq = cell.IndexOf('=');
        // Only the column name is trimmed; eq > 0 rejects a cell without '=' or one starting with
        // it, and a name that is no public property of the row class also ends here.
        var column = eq > 0 ? table.GetProperty(cell.Substring(0, eq).Trim()) : null;
        if (column == null) throw new DataFileException(path, n, $"'{cell}' is not Column=Value of {table.Name}");
        string value = cell.Substring(eq + 1);
        Type type = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
        try
        {
          // An int column whose text is no integer is read as an enum name, Einheit_ID as EnumUnit
          // and any other as EnumDisplayTyp: 'Einheit_ID=Celsius' stores the EnumUnit.Celsius
          // number, 'Einheit_ID=5' stores 5, and an empty value fails in Enum.Parse. Other types
          // use the invariant culture, so a double takes '.'.
          object v = type == typeof(int) && !int.TryParse(value, out _)
            ? (column.Name == "Einheit_ID" ? (int)Enum.Parse<EnumUnit>(value) : (int)Enum.Parse<EnumDisplayTyp>(value))
            : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
          column.SetValue(row, v);
        }
        catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
        {
          throw new DataFileException(path, n, $"'{value}' is no value for {table.Name}.{column.Name}");
        }
      }
      db.Insert(row, table);
    }
  }

  /// <summary>
  /// Returns the version text, register lines and error lines with every field trimmed. 'version;V'
  /// needs exactly two fields and a later one replaces an earlier one; 'error;code;extra;time'
  /// needs four fields with an integer time; '7;12;0;0A 1B' is register 7 with R1 12, R2 0 and a
  /// message.
  /// </summary>
  static (string, List<string[]>, List<string[]>) ReadDevice(string path)
  {
    string version = null;
    var registers = new List<string[]>();
    var errors = new List<string[]>();
    int n = 0;
    foreach (string line in File.ReadLines(path))
    {
      n++;
      if (line.Trim() == "" || line.StartsWith("#")) continue;
      string[] p = line.Split(';').Select(x => x.Trim()).ToArray();
      if (p[0] == "version" && p.Length == 2) version = p[1];
      else if (p[0] == "error" && p.Length == 4 && int.TryParse(p[3], out _)) errors.Add(p);
      else if (p.Length >= 3 && p.Take(3).All(x => long.TryParse(x, out _))) registers.Add(p);
      else throw new DataFileException(path, n, $"'{line}' is neither version, error nor register line");
    }
    // A file without a version line is rejected, with n pointing at its last line, or 0 for an
    // empty file.
    if (version == null) throw new DataFileException(path, n, "no version line");
    return (version, registers, errors);
  }

  static void Run(AppFiles files, string version, List<string[]> registers, List<string[]> errors, string language)
  {
    DispatcherProvider.SetCurrent(new TimerDispatcherProvider());
    new Application();
    var dc = new DataCentral(1, 0, files.Dir, language, files, files);
    var link = new RecordingCommUSB();
    dc.SetIConn(link);

    // What the communication part does when a device reports its registers.
    dc.SetConnectTyp(EnumConnectTyp.ConnectDemo);
    int i = dc.AddNewDeviceSimpleWithID(0);
    DAODeviceSimpleNew device = dc.GetDAOGeraetSimpleAtIndex(i);
    device.DeviceVersion = version;
    foreach (string[] r in registers)
    {
      // The optional fourth field is hex with spaces allowed, so '0A 1B' becomes the two bytes
      // 0x0A and 0x1B; without it the register gets an empty message.
      byte[] message = r.Length > 3 ? Convert.FromHexString(r[3].Replace(" ", "")) : new byte[0];
      device.dAODeviceRawData.GetDiagnoseRegisterAtIndex(int.Parse(r[0])).SetValues(long.Parse(r[1]), long.Parse(r[2]), message);
    }
    dc.SetDAODeviceSimpleDemo(i);
    // Waits at most 6000 ms for the data to become complete and goes on either way; the printed
    // 'Data complete' shows which.
    SpinWait.SpinUntil(() => dc.GetDataComplete(i), 6000);
    dc.SetActualDevice(i);

    dc.SetArticelName(dc.GetLocalizedString("t_device"), i);
    dc.SetArticelNameHeader(dc.GetArticelName(i) + " " + dc.GetArticelNr(i), i);
    dc.SetSerialNumberHeader(dc.GetSerialNumber(i).ToString(), i, EnumSerialNumber.Regular);
    Console.WriteLine($"Article number:   {dc.GetArticelNr(i)} (family {device.FamArtikel})");
    Console.WriteLine($"Name:             {dc.GetArticelName(i)}");
    Console.WriteLine($"Serial number:    {dc.GetSerialNumber(i)}");
    Console.WriteLine($"Headers:          {dc.GetArticelNameHeader(i)} | {dc.GetSerialNumberHeader(i)}");
    Console.WriteLine($"Data complete:    {dc.GetDataComplete(i)}, in catalogue: {device.NotListedInDatabase}, DP_ID {device.dAODevice.DP_ID}, Visu {dc.GetVisuID(i)}, flash code: {dc.HasFlashcode(i)}");
    if (link.Sent.Count > 0) Console.WriteLine($"Commands sent:    {string.Join(", ", link.Sent)}");

    dc.SetSensorTyp((int)EnumMotorTyp.PTC, 2, i);
    dc.SetCustomer("ACME Cooling", i);
    dc.SetLocation("Hall 3", i);
    // Reads the row back through a new LocalDatabase on the same AppFiles, keyed by DP_ID, article
    // number and serial number; stored? prints nothing when no row was found.
    DAODevice stored = new LocalDatabase(files).getDevice(device.dAODevice.DP_ID, device.dAODevice.Artikelnr, (int)dc.GetSerialNumber(i));
    Console.WriteLine($"Saved and read:   motor sensor {(EnumMotorTyp)dc.GetSensorTyp(2, i)}, customer '{stored?.kunde}', location '{stored?.standort}'");

    Console.WriteLine($"Texts:            {dc.GetLocalizedString("t_voltage")} / {dc.GetLocalizedString("t_e15_long")}");

    var page = new TelegrammInfo { Tel_ID = 40, Seite_ID = 40 };
    var led = new DAODisplayValue { id = 1, anzeigeTyp = 1 };
    device.dAOPages = new List<DAOPage> { new DAOPage { id = 1, seitenTitel = "Status", werte = new ObservableCollection<DAODisplayValue> { led } } };
    dc.RefreshCollectLEDValues(i, page, led);
    Console.WriteLine($"Module state:     page {dc.GetCollectModulState(i, page)}, register 40 {dc.GetModulstate(dc.GetIDTelegrammPart(i, 40, (int)EnumTel_Val.R1))}, LED value {led.Wert}");

    int widerstand = dc.GetIDTelegrammPart(i, 22, (int)EnumTel_Val.R1);
    var w = new DAODisplayValue();
    dc.SetEinheit(0);
    // The call is evaluated before w.Einheit is read, here and in the interpolation below, so the
    // unit shown is the one that call set.
    string celsius = dc.GetTempPTCplus(widerstand, w) + w.Einheit;
    dc.SetEinheit(1);
    Console.WriteLine($"Temperature:      {celsius} = {dc.GetTempPTCplus(widerstand, w)}{w.Einheit}");
    dc.SetEinheit(0);

    var errorData = new ObservableCollection<DAOError>();
    foreach (string[] e in errors)
    {
      var error = new DAOError { ErrorCode = e[1], Zusatzspeicher = e[2] == "" ? null : e[2] };
      dc.SetErrorDetails(error, device.dAODevice.DP_ID, 0);
      dc.SetTimeDiff(error, int.Parse(e[3]));
      // The error is added before SetTimeAbsolut, which is given the index of that new entry and
      // the whole collection.
      errorData.Add(error);
      dc.SetTimeAbsolut(errorData.Count - 1, int.Parse(e[3]), errorData, i);
      Console.WriteLine($"Error {error.ErrorCode,-4}       {error.ErrorMessageShort} [{error.FreierWert}] {error.TimeDiff} ago, at {error.TimeAbsolut}");
    }
    Console.WriteLine($"Last error:       {dc.GetTimeLastError(dc.GetIDTelegrammPart(i, 72, (int)EnumTel_Val.R1), 0)} ago");

    Console.WriteLine($"Operating time:   {dc.GetOperatingTime(i, 50)}, normal {dc.GetNormalOperatingTime(i, 50)}, share {dc.GetOperatingTimePercentageRate(i, 50)}");

    var pdf = dc.PdfFüllen(device.dAODevice.DP_ID, dc.GetVisuID(i));
    for (int b = 0; b < pdf.Count; b++)
      foreach (DAOPdfValue v in pdf[b])
        Console.WriteLine($"PDF block {b + 1}:      {v.Beschriftung}: {v.Wert} {v.Einheit}");

    dc.InitLiveData(i);
    for (int k = 0; k < 16; k++)
      dc.LogTelegrammsAsync("log", "live", k, 1000);
    string csv = File.ReadAllText(Path.Combine(files.Dir, "log", "live_data.csv"));
    Console.WriteLine("Live log:");
    Console.Write(string.Join("", csv.Split("\r\n").Take(3).Select(l => "  " + l + "\n")));
    var chart = dc.GetIMDiagrammData(csv, out bool correct);
    Console.WriteLine($"Chart from log:   {string.Join(", ", chart.legendenText)}; {chart.werte[0].Count} points each, read correctly: {correct}");

    bool lowRssi = false;
    // The handler only sets a flag, which the wait below checks for up to 10 seconds after the
    // signal is set to -90.
    MessagingCenter.Subscribe<DataCentral>(files, "LowRSSI", _ => lowRssi = true);
    dc.cC.BLEData.BLESignal = -90;
    SpinWait.SpinUntil(() => lowRssi, 10000);
    Console.WriteLine($"Weak BLE signal:  {(lowRssi ? "\"LowRSSI\" received" : "no message")}");
  }
}
