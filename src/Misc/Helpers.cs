/*
 * Settings and small conversions shared by the whole library: the Fahrenheit switch, the command
 * codes for the device link and the bit, byte and number helpers the register decoding uses.
 */
using System.Globalization;

namespace XamarinDatalayerPCL.Misc
{
  public static class Helpers
  {
    /// <summary>
    /// Set by DataCentral.SetEinheit; true shows temperatures in °F.
    /// </summary>
    public static bool isFahrenheit;

    /// <summary>
    /// Placeholder for a number that has not been read yet (the largest 16-bit counter value).
    /// </summary>
    public const int MAXZAEHLER = 65535;

    /// <summary>
    /// Commands sent to the device link.
    /// </summary>
    public enum KOMMANDO
    {
      ParaLesen
    }

    public static bool GetBitStatus(int wert, int bit)
    {
      return ((wert >> bit) & 1) == 1;
    }

    /// <summary>
    /// Bits 8 to 15 of a register half.
    /// </summary>
    public static int GetHighByte(long wert)
    {
      return (int)((wert >> 8) & 0xFF);
    }

    public static double GetPercent(int teil, int gesamt)
    {
      return teil * 100.0 / gesamt;
    }

    /// <summary>
    /// The main article number held in a register half; -1 when the register has no value.
    /// </summary>
    public static int GetArtHNr(long wert)
    {
      return wert == long.MaxValue ? -1 : (int)wert;
    }

    /// <summary>
    /// A raw message as hex bytes, e.g. "01 A2 FF".
    /// </summary>
    public static string Message2string(byte[] message)
    {
      return message == null ? "" : BitConverter.ToString(message).Replace("-", " ");
    }

    /// <summary>
    /// The PE file number the device reports, as the ConfigFile_PE number of the catalogue.
    /// </summary>
    public static int ConvertToConfigFilePE(string peFilenummer)
    {
      return int.Parse(peFilenummer, CultureInfo.InvariantCulture);
    }
  }
}
