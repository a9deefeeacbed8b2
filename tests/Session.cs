// Test helpers: a small diagnostic catalogue in a temp folder, the app's two services on local
// files, and a device whose registers are loaded as the communication part would load them.
using System.IO;
using SQLite;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Interfaces;
using XamarinDatalayerPCL.Misc;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XamarinDatalayerPCL.Tests
{
  /// <summary>
  /// Serves both database connections and file appends from one temp directory, so passing one
  /// instance as both services keeps a test's data together.
  /// </summary>
  class Files : ISQLConnectionService, IFileHelperService
  {
    /// <summary>
    /// Each instance gets its own new temp folder, so catalogues and local data do not leak between
    /// tests.
    /// </summary>
    public readonly string Dir = Directory.CreateTempSubdirectory("dl").FullName;
    SQLiteConnection diagnostic, local;
    /// <summary>
    /// Connections open lazily once and are then reused, so a second DataCentral built on the same
    /// instance sees what the first one stored.
    /// </summary>
    public SQLiteConnection GetDiagnosticConnection() => diagnostic ??= new SQLiteConnection(Path.Combine(Dir, "diag.db"));
    public SQLiteConnection GetLocalConnection() => local ??= new SQLiteConnection(Path.Combine(Dir, "local.db"));
    public bool FileExists(string path) => File.Exists(path);
    public void AppendText(string path, string text)
    {
      // Creating the folder first lets an append target a subfolder that does not exist yet.
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.AppendAllText(path, text);
    }
  }

  static class Session
  {
    /// <summary>
    /// Family R007, device "xx R 007 S005" (variant 1), versions 1.0-1.9 and 2.0-2.9,
    /// display set DP_ID 2 / Visu 3, two log channels, texts in en and de.
    /// </summary>
    public static Files Catalogue(params object[] extra)
    {
      var f = new Files();
      var db = f.GetDiagnosticConnection();
      // Tables must exist before the inserts below; the extra rows a test passes go into these
      // same tables.
      foreach (var t in new[] { typeof(DAODeviceList), typeof(DAODeviceFamily), typeof(DAODeviceFamilyVersions), typeof(DAOParaDeviceVersion), typeof(LogInfo), typeof(StatusUniversell), typeof(TelegrammInfo), typeof(PDFInfo), typeof(DAOParaFormat), typeof(Fehlerliste), typeof(FehlerFreierWert), typeof(Uebersetzung) })
        db.CreateTable(t);
      db.Insert(new DAODeviceFamily { GeraeteFam_ID = 1, FamArtikel = "R007" });
      db.Insert(new DAODeviceList { Geraete_ID = 11, Fam_ID = 1, Artikelnr = "xx R 007 S005", AppVariante = 1 });
      // Only the 1.x version lists the Flashcode function; Connect's default version 1.0 falls in
      // this range.
      db.Insert(new DAODeviceFamilyVersions { FamVersion_ID = 21, GeraeteFam_ID = 1, Version = "1.0", vonVersion = 1.0, bisVersion = 1.9, AppVariante = 1, Funktionen = "Flashcode" });
      db.Insert(new DAODeviceFamilyVersions { FamVersion_ID = 22, GeraeteFam_ID = 1, Version = "2.0", vonVersion = 2.0, bisVersion = 2.9, AppVariante = 1 });
      db.Insert(new DAOParaDeviceVersion { Geraete_ID = 11, FamVersion_ID = 21, DP_ID = 2, VISU_ID = 3, ConfigFile_PE = 0 });
      db.Insert(new DAOParaDeviceVersion { Geraete_ID = 11, FamVersion_ID = 22, DP_ID = 2, VISU_ID = 3, ConfigFile_PE = 0 });
      // Rows go in with PositionInListe 2 before 1, so insert order and list position differ.
      db.Insert(new LogInfo { DP_ID = 2, Visu_ID = 3, PositionInListe = 2, Tel_ID = 20, Tel_Val = 2, Anzeigetyp_ID = (int)EnumDisplayTyp.Wert, Einheit_ID = 0, Parameter_ID = "p2", Uebersetzungs_ID = "l_b" });
      db.Insert(new LogInfo { DP_ID = 2, Visu_ID = 3, PositionInListe = 1, Tel_ID = 21, Tel_Val = 2, Anzeigetyp_ID = (int)EnumDisplayTyp.Wert, Einheit_ID = 4, Parameter_ID = "p1", Uebersetzungs_ID = "l_a" });
      db.Insert(new Uebersetzung { Schluessel = "l_a", Sprache = "en", Text = "Voltage" });
      db.Insert(new Uebersetzung { Schluessel = "l_a", Sprache = "de", Text = "Spannung" });
      // Only an English text exists for l_b, and it holds the markers the text test expects as a
      // line break and a tab.
      db.Insert(new Uebersetzung { Schluessel = "l_b", Sprache = "en", Text = "Line||two>>tab" });
      // sqlite-net inserts each extra row into the table of its runtime type.
      foreach (var row in extra) db.Insert(row);
      return f;
    }

    /// <summary>
    /// The same Files serves as both the connection and the file helper service; language defaults
    /// to en.
    /// </summary>
    public static DataCentral Central(Files f, string language = "en") =>
      new DataCentral(1, 0, f.Dir, language, f, f);

    /// <summary>
    /// Adds a device that reports family symbol '2', main number 7, Visu_ID 3, serial 4711 and
    /// register 9 = 5, then identifies it in demo mode. Returns its index.
    /// </summary>
    public static int Connect(DataCentral dc, string version = "1.0", int serial = 4711, int visu = 3)
    {
      int i = dc.AddNewDeviceSimpleWithID(0);
      DAODeviceSimpleNew d = dc.daoFactory.GetDAOGeraetSimpleAtIndex(i);
      d.DeviceVersion = version;
      DAODeviceRawData raw = d.dAODeviceRawData;
      // The first value carries the Visu_ID in its high byte: with the default 3 it is 3 << 8 =
      // 768.
      raw.GetDiagnoseRegisterAtIndex(0).SetValues(visu << 8, 7, new byte[] { 0, 50, 0, 7 });
      raw.GetDiagnoseRegisterAtIndex(1).SetValues(serial, 0, new byte[0]);
      raw.GetDiagnoseRegisterAtIndex(7).SetValues(1, 0, new byte[0]);
      raw.GetDiagnoseRegisterAtIndex(9).SetValues(5, 0, new byte[0]);
      // The connect type is set before identification so that SetDAODeviceSimpleDemo runs in demo
      // mode.
      dc.SetConnectTyp(EnumConnectTyp.ConnectDemo);
      dc.SetDAODeviceSimpleDemo(i);
      return i;
    }
  }
}
