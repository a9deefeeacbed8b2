/*
 * Read access to the diagnostic catalogue: devices, families and firmware versions, the display
 * sets with their log, page, PDF and error descriptions, and the texts in the language given to
 * the constructor. Every lookup returns null (or an empty list) when nothing matches.
 */
using SQLite;
using XamarinDatalayerPCL.Interfaces;

namespace XamarinDatalayerPCL.DBs
{
  /// <summary>
  /// Every query goes through the one connection taken in the constructor, and each single-row
  /// lookup returns the first match the query yields, so duplicate catalogue rows are not detected.
  /// </summary>
  public class DiagnosticDatabase
  {
    private readonly SQLiteConnection database;

    /// <summary>
    /// Two-letter code the texts are looked up in; "default" means English.
    /// </summary>
    private readonly string sprache;

    public DiagnosticDatabase(ISQLConnectionService sqlConnectionService, string language)
    {
      database = sqlConnectionService.GetDiagnosticConnection();
      // Null, 'default' or a code shorter than two characters falls back to 'en'; otherwise the
      // first two letters are lowercased, so 'DE-at' gives 'de' and 'English' gives 'en'.
      sprache = language == null || language == "default" || language.Length < 2 ? "en" : language.Substring(0, 2).ToLowerInvariant();
    }

    public void Close()
    {
      // This closes the connection the service handed out; with AppFiles that is the cached
      // diagnostic connection, so it is closed for every other holder as well.
      database.Close();
    }

    public DAODeviceList GetDevice(string artikelnr, int famID, int appVariante)
    {
      // Matches article number, family and app variant together; the overload below leaves out the
      // family and takes the first row of any family.
      return database.Table<DAODeviceList>().FirstOrDefault(d => d.Artikelnr == artikelnr && d.Fam_ID == famID && d.AppVariante == appVariante);
    }

    public DAODeviceList GetDevice(string artikelnr, int appVariante)
    {
      return database.Table<DAODeviceList>().FirstOrDefault(d => d.Artikelnr == artikelnr && d.AppVariante == appVariante);
    }

    public DAODeviceList GetDeviceViaFamID(int famID, int appVariante)
    {
      // The first device of the family with that app variant, whatever its article number.
      return database.Table<DAODeviceList>().FirstOrDefault(d => d.Fam_ID == famID && d.AppVariante == appVariante);
    }

    public DAODeviceList GetDeviceViaDeviceID(int geraeteID)
    {
      return database.Table<DAODeviceList>().FirstOrDefault(d => d.Geraete_ID == geraeteID);
    }

    public DAODeviceFamily GetDeviceFamiliy(int famID)
    {
      // Same lookup as GetDeviceFamilyViaGeraeteFamID.
      return GetDeviceFamilyViaGeraeteFamID(famID);
    }

    public DAODeviceFamily GetDeviceFamilyViaGeraeteFamID(int famID)
    {
      return database.Table<DAODeviceFamily>().FirstOrDefault(f => f.GeraeteFam_ID == famID);
    }

    public DAODeviceFamily GetDeviceFamilyViaFamArtikel(string famArtikel)
    {
      return database.Table<DAODeviceFamily>().FirstOrDefault(f => f.FamArtikel == famArtikel);
    }

    /// <summary>
    /// The version of the family whose version text is exactly the one the device reports.
    /// </summary>
    public DAODeviceFamilyVersions GetDeviceFamilyVersion(int famID, string version)
    {
      // The comparison is plain string equality, so '1.10' does not match '1.1', and vonVersion
      // and bisVersion are not consulted.
      return database.Table<DAODeviceFamilyVersions>().FirstOrDefault(v => v.GeraeteFam_ID == famID && v.Version == version);
    }

    public DAODeviceFamilyVersions GetDeviceFamilyVersion(int famVersionID)
    {
      return database.Table<DAODeviceFamilyVersions>().FirstOrDefault(v => v.FamVersion_ID == famVersionID);
    }

    public DAODeviceFamilyVersions GetDeviceFamilyVersionViaFamilyID(int famID, int appVariante)
    {
      // Picks by app variant alone, ignoring the version text, and returns the first such version
      // of the family.
      return database.Table<DAODeviceFamilyVersions>().FirstOrDefault(v => v.GeraeteFam_ID == famID && v.AppVariante == appVariante);
    }

    public List<DAODeviceFamilyVersions> GetAllDeviceFamilyVersions(int famID)
    {
      // An empty list when the family has no versions.
      return database.Table<DAODeviceFamilyVersions>().Where(v => v.GeraeteFam_ID == famID).ToList();
    }

    public DAOParaDeviceVersion GetParaDeviceVersion(int geraeteID, int famVersionID)
    {
      return database.Table<DAOParaDeviceVersion>().FirstOrDefault(p => p.Geraete_ID == geraeteID && p.FamVersion_ID == famVersionID);
    }

    public DAOParaDeviceVersion GetParaDeviceVersion(int geraeteID)
    {
      // Ignores the family version and returns the first row for the device.
      return database.Table<DAOParaDeviceVersion>().FirstOrDefault(p => p.Geraete_ID == geraeteID);
    }

    public DAOParaDeviceVersion GetParaDeviceVersionViaVisuID(int visuID, int dpID)
    {
      return database.Table<DAOParaDeviceVersion>().FirstOrDefault(p => p.VISU_ID == visuID && p.DP_ID == dpID);
    }

    public List<DAOParaDeviceVersion> GetAllPossibleDAOParaDeviceVersion(int geraeteID, int famVersionID, int dpID, int visuID)
    {
      // Unlike the single-row lookups this returns every row matching all four keys, so duplicates
      // stay visible to the caller.
      return database.Table<DAOParaDeviceVersion>().Where(p => p.Geraete_ID == geraeteID && p.FamVersion_ID == famVersionID && p.DP_ID == dpID && p.VISU_ID == visuID).ToList();
    }

    public List<LogInfo> GetLogInfoObjects(int dpID, int visuID)
    {
      // Sorted by PositionInListe, so callers get the log entries in list order.
      return database.Table<LogInfo>().Where(l => l.DP_ID == dpID && l.Visu_ID == visuID).OrderBy(l => l.PositionInListe).ToList();
    }

    public List<StatusUniversell> GetStatusUniversellObj()
    {
      return database.Table<StatusUniversell>().ToList();
    }

    public List<TelegrammInfo> GetTelegrammInfoZuSeite(int seiteID)
    {
      return database.Table<TelegrammInfo>().Where(t => t.Seite_ID == seiteID).ToList();
    }

    public TelegrammInfo GetTelegrammInfoZuID(int telegrammInfoID)
    {
      return database.Table<TelegrammInfo>().FirstOrDefault(t => t.TelegrammInfo_ID == telegrammInfoID);
    }

    public List<PDFInfo> GetPdfInfoZuSeite(int dpID, int visuID)
    {
      // No ordering is applied; rows come back in the order the query yields.
      return database.Table<PDFInfo>().Where(p => p.DP_ID == dpID && p.Visu_ID == visuID).ToList();
    }

    public DAOParaFormat GetParaFormat(int dpID, int visuID, int parameterID)
    {
      // Null when the display set has no format of its own for that parameter.
      return database.Table<DAOParaFormat>().FirstOrDefault(p => p.DP_ID == dpID && p.Visu_ID == visuID && p.Parameter_ID == parameterID);
    }

    public Fehlerliste GetFehlerlisteObj(int dpID, int fehlernummer)
    {
      return database.Table<Fehlerliste>().FirstOrDefault(f => f.DP_ID == dpID && f.Fehlernummer == fehlernummer);
    }

    public FehlerFreierWert GetFehlerFreierWertObj(int fwID)
    {
      return database.Table<FehlerFreierWert>().FirstOrDefault(f => f.FW_ID == fwID);
    }

    /// <summary>
    /// The text for key in the constructor's language, else in English, else the key itself.
    /// </summary>
    public string GetLocalizedStringDictionary(string key)
    {
      // Two queries: the constructor's language first, then English, which for 'en' simply repeats
      // the first. With sprache 'de' and no German row for 't_voltage' the English text is
      // returned; with neither row the key itself comes back.
      Uebersetzung text = database.Table<Uebersetzung>().FirstOrDefault(u => u.Schluessel == key && u.Sprache == sprache)
        ?? database.Table<Uebersetzung>().FirstOrDefault(u => u.Schluessel == key && u.Sprache == "en");
      // A row whose Text is null also yields the key.
      return text?.Text ?? key;
    }
  }
}
