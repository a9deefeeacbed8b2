/*
 * Pins down how DataCentral turns catalogue rows and device registers into texts and values:
 * translation fallbacks, temperature units, register parts and LED states, log values, error
 * details, operating times and error logging. Each test builds its own catalogue through Session,
 * adding only the rows it needs.
 */
using System.Collections.ObjectModel;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.DBs;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Tests
{
  public class TextAndValueTests
  {
    [Fact]
    public void TextsComeInTheSessionLanguageWithEnglishAndTheKeyAsFallback()
    {
      var f = Session.Catalogue();
      var de = Session.Central(f, "de-DE");
      // de-DE finds the de row; l_b has only an en row, so it falls back to English, with its
      // markers turned into a newline and a tab.
      Assert.Equal("Spannung", de.GetLocalizedString("l_a"));
      Assert.Equal("Line" + Environment.NewLine + "two\ttab", de.GetLocalizedString("l_b"));
      // A key with no row at all comes back as the key itself.
      Assert.Equal("missing", de.GetLocalizedString("missing"));
      // After this call lookups return English even though the session language is de-DE.
      de.ChangeLanguageForPDF();
      Assert.Equal("Voltage", de.GetLocalizedString("l_a"));
      Assert.Equal("Voltage", Session.Central(f, "default").GetLocalizedString("l_a"));
    }

    [Fact]
    public void UnitSwitchChangesTemperatureTexts()
    {
      var dc = Session.Central(Session.Catalogue(new Uebersetzung { Schluessel = "datF_low", Sprache = "en", Text = "too low" }));
      var w = new DAODisplayValue();
      dc.SetEinheit(1);
      // 25 °C gives 25 × 9 / 5 + 32 = 77.
      Assert.Equal("77", dc.TemperatureOutput(25, w));
      Assert.Equal(" °F", w.Einheit);
      // Raw 1550 reads as 128 °C below; 128 × 1.8 + 32 = 262.4 is shown as 262.
      Assert.Equal("262", dc.GetTempPTCplus(1550, w));
      dc.SetEinheit(0);
      Assert.False(dc.GetIsFeahrenheit());
      Assert.Equal("128", dc.GetTempPTCplus(1550, w));
      Assert.Equal(" °C", w.Einheit);
      // Raw 1000 gives the datF_low text instead of a number; that key is added to the catalogue
      // for this test.
      Assert.Equal("too low", dc.GetTempPTCplus(1000, w));
    }

    [Fact]
    public void RegisterPartsAndLedStatesAreDecoded()
    {
      var dc = Session.Central(Session.Catalogue());
      int i = Session.Connect(dc);
      dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData.GetDiagnoseRegisterAtIndex(30).SetValues(0x1234, 0x00A5, new byte[0]);

      // The expectations fix the layout: part 1 joins the second value as high word above the
      // first, and part 2 is the low word 0x1234.
      Assert.Equal(0x00A51234, dc.GetIDTelegrammPart(i, 30, 1));
      Assert.Equal(0x1234, dc.GetIDTelegrammPart(i, 30, 2));
      Assert.Equal(4, dc.GetIDTelegrammPart(i, 30, 13));
      Assert.Equal(0xA, dc.GetIDTelegrammPart(i, 30, 16));
      Assert.Equal(1, dc.GetIDTelegrammPart(i, 30, 112));
      Assert.Equal(0, dc.GetIDTelegrammPart(i, 30, 201));
      Assert.Equal(int.MaxValue, dc.GetIDTelegrammPart(i, 30, 0));

      Assert.Equal("grau.png", dc.GetModulstate(2));
      Assert.Equal("gruen.png", dc.GetModulstate(1));
      Assert.Equal("rot_blinkend.png", dc.GetModulstate(0b11111));
      Assert.Equal("gelb.png", dc.GetModulstate(0b11));
    }

    [Fact]
    public void LiveSettingDecidesHowTheMotorInputIsLogged()
    {
      var dc = Session.Central(Session.Catalogue());
      int i = Session.Connect(dc);
      dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData.GetDiagnoseRegisterAtIndex(50).SetValues(34768, 0, new byte[0]);
      var info = new LogInfo { Anzeigetyp_ID = (int)Enums.EnumDisplayTyp.IM_MultiFunk_MotTempIn_p904 };
      var setting = new DAOLiveParameter((int)Enums.EnumParameterID.SK_IN_Settings, "1");
      dc.cC.LiveParameters.Add(setting);

      // With the setting at 1 the logged value is 20.0 instead of the raw 7; at 3 the raw value
      // passes through.
      Assert.Equal(20.0, dc.CalculateValueForLog(7, info));
      setting.Value = "3";
      Assert.Equal(7, dc.CalculateValueForLog(7, info));
    }

    [Fact]
    public void PageLedTakesTheMostSevereStateOfItsEntries()
    {
      var f = Session.Catalogue(
        new TelegrammInfo { TelegrammInfo_ID = 1, Seite_ID = 40, Tel_ID = 40, Tel_Val = 2, Anzeigetyp_ID = (int)Enums.EnumDisplayTyp.Zustand },
        new TelegrammInfo { TelegrammInfo_ID = 2, Seite_ID = 40, Tel_ID = 41, Tel_Val = 2, Anzeigetyp_ID = (int)Enums.EnumDisplayTyp.Zustand });
      var dc = Session.Central(f);
      int i = Session.Connect(dc);
      var raw = dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData;
      raw.GetDiagnoseRegisterAtIndex(40).SetValues(0b11, 0, new byte[0]);
      raw.GetDiagnoseRegisterAtIndex(41).SetValues(0b101, 0, new byte[0]);
      var led = new DAODisplayValue { id = 1, anzeigeTyp = 1, Wert = "" };
      dc.GetDAOGeraetSimpleAtIndex(i).dAOPages = new List<DAOPage> { new DAOPage { werte = new ObservableCollection<DAODisplayValue> { led } } };

      // Register 40 holds 0b11, which GetModulstate maps to yellow above, so the red result must
      // come from register 41's 0b101.
      dc.RefreshCollectLEDValues(i, new TelegrammInfo { Seite_ID = 40 }, led);
      Assert.Equal("rot.png", led.Wert);
    }

    [Fact]
    public void ErrorDetailsAndTimesAreFilledFromTheCatalogue()
    {
      var f = Session.Catalogue(
        new Fehlerliste { DP_ID = 2, Fehlernummer = 15, Uebersetzungs_ID = "e15", Uebersetzungs_ID_lang = "e15l", Art = 0, FW_IDs = "5" },
        new FehlerFreierWert { FW_ID = 5, Uebersetzungs_ID = "fw5", BitsVon = 4, BitsBis = 7, Multiplikator = 3, Divisor = 2, Einheit_ID = 0 },
        new Uebersetzung { Schluessel = "e15", Sprache = "en", Text = "Overheat" },
        new Uebersetzung { Schluessel = "e_Hour", Sprache = "en", Text = " h" });
      var dc = Session.Central(f);
      Session.Connect(dc);

      var e = new DAOError { ErrorCode = "15", Zusatzspeicher = "1A2B" };
      dc.SetErrorDetails(e, 2, 0);
      Assert.Equal(("Overheat", "e15l", 0), (e.ErrorMessageShort, e.ErrorMessageLong, e.ErrorType));
      // fw5 has no translation, so the key is shown; the 3 matches bits 4-7 of 0x1A2B, which are
      // 2, times 3 divided by 2.
      Assert.Equal("fw5 3 , ", e.FreierWert);

      var unknown = new DAOError { ErrorCode = "77" };
      dc.SetErrorDetails(unknown, 2, 0);
      // An unknown error number falls back to the key b_Fehlernummer plus the number.
      Assert.Equal("b_Fehlernummer: 77", unknown.ErrorMessageShort);

      dc.SetTimeDiff(e, 75);
      Assert.Equal("> 01:15 h", e.TimeDiff);
      dc.SetTimeDiff(e, 200);
      Assert.Equal("> 82:00 h", e.TimeDiff);
      dc.SetTimeDiff(unknown, 300);
      Assert.Equal("> 120:00 h", unknown.TimeDiff);
    }

    [Fact]
    public void OperatingTimesAddTheirRegisters()
    {
      var dc = Session.Central(Session.Catalogue(new Uebersetzung { Schluessel = "e_Hour", Sprache = "en", Text = "h" }));
      int i = Session.Connect(dc);
      var raw = dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData;
      // Registers still at their initial state give --.
      Assert.Equal("--", dc.GetOperatingTime(i, 50));
      raw.GetDiagnoseRegisterAtIndex(50).SetValues(5, 0, new byte[0]);
      raw.GetDiagnoseRegisterAtIndex(51).SetValues(10, 0, new byte[0]);
      Assert.Equal("2:30 h", dc.GetOperatingTime(i, 50));
      raw.GetDiagnoseRegisterAtIndex(52).SetValues(10, 0, new byte[0]);
      raw.GetDiagnoseRegisterAtIndex(53).SetValues(75, 0, new byte[0]);
      // Formatting the expected 25.0 with F1 in the test's culture keeps the comparison
      // independent of the decimal separator.
      Assert.Equal(25.0.ToString("F1"), dc.GetOperatingTimePercentageRate(i, 50));
    }

    [Fact]
    public void FailingCallIsLoggedInINTError()
    {
      var dc = Session.Central(Session.Catalogue());
      // No device exists at index 5; the ?? accepts a null result, and the assertion below looks
      // for the exception in the INTError entries.
      Assert.Equal("", dc.GetArticelNr(5) ?? "");
      Assert.Contains(INTError.GetEintraege(), x => x.Contains("ERR XamarinDatalayerPCL.Misc.DataCentral.GetArticelNr: ArgumentOutOfRangeException"));
    }
  }
}
