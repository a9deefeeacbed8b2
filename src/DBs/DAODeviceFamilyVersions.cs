/*
 * Catalogue table of the firmware versions of a device family: the exact version text, the range
 * vonVersion..bisVersion it covers and the functional extensions it offers (Funktionen, names
 * separated by ';').
 */
using SQLite;
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.DBs
{
  public class DAODeviceFamilyVersions
  {
    public int FamVersion_ID { get; set; }
    public int GeraeteFam_ID { get; set; }
    public string Version { get; set; }
    public double vonVersion { get; set; }
    public double bisVersion { get; set; }
    public int AppVariante { get; set; }
    public string Funktionen { get; set; }

    [Ignore]
    public List<EnumFunctionalExtensions> Funktionserweiterungen =>
      (Funktionen ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
        .Select(f => Enum.TryParse(f, out EnumFunctionalExtensions e) ? (EnumFunctionalExtensions?)e : null)
        .Where(e => e != null).Select(e => e.Value).ToList();
  }
}
