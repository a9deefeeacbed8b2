/*
 * Tests for live data and reports. They cover the live-data CSV log, which LogTelegrammsAsync
 * writes in batches through FileHelper, and chart data read back from CSV text or a stream. They
 * also cover the PDF report blocks that PdfFüllen builds from catalogue entries, from the pages'
 * display values and from the parameter list formatted per parameter type.
 */
using System.Collections.ObjectModel;
using System.IO;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Enums;

namespace XamarinDatalayerPCL.Tests
{
  public class LiveDataTests
  {
    [Fact]
    public void LiveLogIsWrittenEverySixteenSamplesWithHeader()
    {
      var f = Session.Catalogue();
      var dc = Session.Central(f);
      int i = Session.Connect(dc);
      var raw = dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData;
      raw.GetDiagnoseRegisterAtIndex(21).SetValues(230, 0, new byte[0]);
      // These two values become the two columns of every logged row, as the ";230;5;" ending
      // shows.
      raw.GetDiagnoseRegisterAtIndex(20).SetValues(5, 0, new byte[0]);
      // InitLiveData must come first, so that the channels and legend exist before logging.
      dc.InitLiveData(i);
      string file = Path.Combine(f.Dir, "logs", "run1_data.csv");

      // Samples 0 to 14 are only buffered; the sixteenth call writes the header and all 16 rows at
      // once, giving 17 lines.
      for (int k = 0; k < 15; k++) dc.LogTelegrammsAsync("logs", "run1", k, 1000);
      Assert.False(File.Exists(file));
      dc.LogTelegrammsAsync("logs", "run1", 15, 1000);

      // Splitting on "\r\n" means the log is expected to use CRLF line ends on every platform.
      var lines = File.ReadAllText(file).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
      Assert.Equal(17, lines.Length);
      Assert.StartsWith("\"Zeit[s]\";\"Voltage[", lines[0]);
      Assert.EndsWith(";230;5;", lines[16]);
      var live = dc.GetDAOGeraetSimpleAtIndex(i).liveData;
      // The legend keeps the catalogue text unchanged, including its line break and tab.
      Assert.Equal(new[] { "Voltage", "Line" + Environment.NewLine + "two\ttab" }, live.legendenText);
      Assert.Equal(16, live.werte[0].Count);
      // The sample passed as 15 with 1000 is named "15s".
      Assert.Equal(("15s", 230.0), (live.werte[0][15].Name, live.werte[0][15].Value));
    }

    [Fact]
    public void ChartIsReadFromCsvText()
    {
      var dc = Session.Central(Session.Catalogue());
      // The first column is the time and gives the point names. A unit tag in brackets sets
      // Einheit_ID: [DI2] gives 23 (Digital) and [F1] gives 0 (Leer).
      var d = dc.GetIMDiagrammData("Zeit;A[F1];B[DI2]\r\n5;3;2\r\n6;4;1\r\n", out bool correct);
      Assert.True(correct);
      Assert.Equal(new[] { "A[F1]", "B[DI2]" }, d.legendenText);
      Assert.Equal(new[] { 0, 23 }, d.Einheit_ID);
      Assert.Equal(new[] { 3.0, 4.0 }, d.werte[0].Select(v => v.Value));
      Assert.Equal("6", d.werte[1][1].Name);

      // A row that cannot be read as numbers sets correct to false.
      dc.GetIMDiagrammData("Zeit;A\r\nbroken\r\n", out correct);
      Assert.False(correct);

      var n = Environment.NewLine;
      // A stream with trailing semicolons and Environment.NewLine line ends is read the same way:
      // [DI1] gives 23 and [F2] gives 0.
      var saved = dc.ReadLiveData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("Zeit;A[DI1];B[F2];" + n + "5;1;2;" + n)));
      Assert.Equal(new[] { "A[DI1]", "B[F2]" }, saved.legendenText);
      Assert.Equal(new[] { 23, 0 }, saved.Einheit_ID);
      Assert.Equal(2.0, saved.werte[1][0].Value);
    }

    [Fact]
    public void PdfEntriesAreDecodedOrCopiedFromThePagesIntoTheirBlocks()
    {
      // Entries in blocks 1 and 3 only, so the result is expected to have three lists with an
      // empty middle block.
      var f = Session.Catalogue(
        new PDFInfo { PDFInfo_ID = 1, DP_ID = 2, Visu_ID = 3, PDFBlock_ID = 1, Tel_ID = 60, Tel_Val = 10, Anzeigetyp_ID = (int)EnumDisplayTyp.Wert, Uebersetzungs_ID = "l_a" },
        new PDFInfo { PDFInfo_ID = 2, DP_ID = 2, Visu_ID = 3, PDFBlock_ID = 3, Tel_ID = 21, Tel_Val = 2, Anzeigetyp_ID = (int)EnumDisplayTyp.type_spannung, Einheit_ID = 4, Uebersetzungs_ID = "l_a" });
      var dc = Session.Central(f);
      int i = Session.Connect(dc);
      dc.SetActualDevice(i);
      dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData.GetDiagnoseRegisterAtIndex(21).SetValues(230, 0, new byte[0]);
      // The entry with Tel_ID 60 takes its value from the page values with TelegrammBlock 60,
      // passing over "--" and taking "12.5".
      dc.GetDAOGeraetSimpleAtIndex(i).dAOPages = new List<DAOPage> { new DAOPage { werte = new ObservableCollection<DAODisplayValue> {
        new DAODisplayValue { TelegrammBlock = 60, Wert = "--" }, new DAODisplayValue { TelegrammBlock = 60, Wert = "12.5" } } } };

      var pdf = dc.PdfFüllen(2, 3);

      Assert.Equal(3, pdf.Count);
      Assert.Equal(("Voltage", "12.5"), (pdf[0][0].Beschriftung, pdf[0][0].Wert));
      Assert.Empty(pdf[1]);
      // The second entry is decoded from register 21 as a voltage, giving 230.
      Assert.Equal("230", pdf[2][0].Wert);
    }

    [Fact]
    public void ReportParameterListShowsEachValueInItsFormatAndKeepsLaterEntries()
    {
      var f = Session.Catalogue(
        new PDFInfo { PDFInfo_ID = 1, DP_ID = 2, Visu_ID = 3, PDFBlock_ID = 1, Tel_ID = 21, Tel_Val = 2, Anzeigetyp_ID = (int)EnumDisplayTyp.action_parameterEinstellen },
        new PDFInfo { PDFInfo_ID = 2, DP_ID = 2, Visu_ID = 3, PDFBlock_ID = 1, Tel_ID = 21, Tel_Val = 2, Anzeigetyp_ID = (int)EnumDisplayTyp.type_spannung },
        new DAOParaFormat { DP_ID = 2, Visu_ID = 3, Parameter_ID = 5, Formatierung = "off=0/on=4" });
      var dc = Session.Central(f);
      int i = Session.Connect(dc);
      dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData.GetDiagnoseRegisterAtIndex(21).SetValues(230, 0, new byte[0]);
      DAOParaRegister Para(int id, int typ, string format, int wert, double divisor = 1, string visuIDs = null) =>
        new DAOParaRegister { Wert = wert, paraObj = new DAOParameter { Parameter_ID = id, Sichtbar = true, ParaTyp = typ, Formatierung = format, Divisor = divisor, VisuIDs = visuIDs } };
      int value = (int)EnumParaTyp.TYP_LOCK, alarm = (int)EnumParaTyp.TYP_ALARM;
      // Each value is divided by its divisor and formatted with a comma and a leading space. For
      // example, 1296 / 100 = 12.96 with %3.1f gives " 13,0", and 123 / 10 with %3.1z gives "
      // 12,3". Alarm 5 maps 4 to "on" through the catalogue format, while alarm 7 has no match for
      // 5 and shows "5".
      var paras = new List<DAOParaRegister> { Para(1, value, "%3.1f", 1296, 100), Para(2, value, "%4.2f", 305, 100), Para(3, value, "%4.2f", 3996, 1000),
        Para(4, value, "%6.3f", 1005, 1000), Para(6, value, "%3.1z", 123, 10), Para(5, alarm, "a/b", 4, visuIDs: "3"), Para(7, alarm, "a/b", 5) };
      dc.GetDAOGeraetSimpleAtIndex(i).dAOParaRegister = paras;

      var list = Assert.Single(dc.PdfFüllen(2, 3)[0], e => e.ParaList != null).ParaList;
      Assert.Equal(new[] { "__Überschrift__", " 13,0", " 3,05", " 4,00", " 1,005", " 12,3", "on", "5" }, list.Select(d => d.Wert));

      // With an alarm whose format holds a part without "=", block 1 is expected to keep only the
      // later voltage entry, and the parameter list entry is left out.
      paras.Add(Para(8, alarm, "x=0/y", 1));
      var pdf = dc.PdfFüllen(2, 3);
      Assert.Equal("230", Assert.Single(pdf[0]).Wert);
    }
  }
}
