/*
 * The library's log. Every caught exception (ErrEintrag) and every data, info and trace entry is
 * recorded with its time, kind and place, so the app can read the entries (GetEintraege) or write
 * them out. Safe to call from any thread.
 */
namespace XamarinDatalayerPCL.Misc
{
  public static class INTError
  {
    private static readonly List<string> eintraege = new List<string>();

    /// <summary>
    /// An exception caught in the method named by wo (TAG + ".Method").
    /// </summary>
    public static void ErrEintrag(string wo, Exception ex)
    {
      Eintragen("ERR", wo + ": " + ex?.GetType().Name + ": " + ex?.Message);
    }

    public static void DatEintragen(string text)
    {
      Eintragen("DAT", text);
    }

    public static void InfoEintragen(string text)
    {
      Eintragen("INFO", text);
    }

    public static void LogEintragen(string text)
    {
      Eintragen("LOG", text);
    }

    public static List<string> GetEintraege()
    {
      lock (eintraege)
      {
        return new List<string>(eintraege);
      }
    }

    private static void Eintragen(string art, string text)
    {
      lock (eintraege)
      {
        eintraege.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + art + " " + text);
      }
    }
  }
}
