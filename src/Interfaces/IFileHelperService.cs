/*
 * Handed in by the app: the platform's file access that FileHelper uses for the live-data log.
 */
namespace XamarinDatalayerPCL.Interfaces
{
  public interface IFileHelperService
  {
    bool FileExists(string path);
    void AppendText(string path, string text);
  }
}
