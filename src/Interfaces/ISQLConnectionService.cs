/*
 * Handed in by the app: opens the sqlite-net connections to the app's database files, the
 * read-only diagnostic catalogue and the local store of per-device choices.
 */
using SQLite;

namespace XamarinDatalayerPCL.Interfaces
{
  public interface ISQLConnectionService
  {
    SQLiteConnection GetDiagnosticConnection();
    SQLiteConnection GetLocalConnection();
  }
}
