/*
 * Writes the app's data files below AppPfad through the platform file service the app hands in:
 * <AppPfad>/<pathName>/<file><suffix>.csv.
 */
using System.IO;
using XamarinDatalayerPCL.Interfaces;

namespace XamarinDatalayerPCL.Misc
{
  public class FileHelper
  {
    public string AppPfad { get; }
    private readonly IFileHelperService service;

    public FileHelper(string appPfad, IFileHelperService fileHelperService)
    {
      AppPfad = appPfad;
      service = fileHelperService;
    }

    public bool RENTADEX_FileExists(string suffix, string pathName, string file)
    {
      return service.FileExists(Pfad(suffix, pathName, file));
    }

    /// <summary>
    /// Appends text to the file, creating it when it does not exist.
    /// </summary>
    public void RENTADEX_Write(string suffix, string pathName, string file, string text)
    {
      service.AppendText(Pfad(suffix, pathName, file), text);
    }

    private string Pfad(string suffix, string pathName, string file)
    {
      return Path.Combine(AppPfad, pathName, file + suffix + ".csv");
    }
  }
}
