/*
 * Tests that DataCentral matches a connected device to the catalogue that Session.Catalogue
 * builds. They cover the catalogue rows found, the fallback to a version range or to the newest
 * version, and the restricted flag. They also cover the wait for the PE file number when several
 * parameter versions fit, the paths for unknown, old ES and selected devices, and an article
 * number built from incomplete registers. Each test builds its own catalogue and session and reads
 * the result through DataCentral's getters.
 */
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.Tests
{
  public class IdentificationTests
  {
    [Fact]
    public void KnownDeviceIsMatchedToTheCatalogue()
    {
      // With its default arguments Session.Connect returns the index of the new device, and these
      // data are expected to match catalogue device 11, version 21 and DP_ID 2.
      var dc = Session.Central(Session.Catalogue());
      int i = Session.Connect(dc);

      Assert.Equal(0, i);
      Assert.Equal("xx R 007 S005", dc.GetArticelNr(i));
      Assert.True(dc.GetDataComplete(i));
      Assert.Equal(0, dc.GetActualDevice());
      var d = dc.GetActiveDAODeviceSimple();
      Assert.Equal("R007", d.FamArtikel);
      Assert.Equal(11, d.dAODeviceList.Geraete_ID);
      Assert.Equal(21, d.dAODeviceFamilyVersions.FamVersion_ID);
      Assert.Equal(2, d.dAODevice.DP_ID);
      Assert.Equal(3, dc.GetVisuID(i));
      Assert.Equal(4711, dc.GetSerialNumber(i));
      // NotListedInDatabase is expected to be true for this catalogue match and false for the
      // device missing from the catalogue in a later test.
      Assert.True(d.NotListedInDatabase);
      Assert.False(d.RestrictedDevice);
      Assert.Equal(i, dc.GetDeviceIndexWithID(2));
      Assert.True(dc.HasFlashcode(i));
    }

    [Fact]
    public void VersionWithoutExactEntryTakesItsRangeOrTheNewestAsRestricted()
    {
      var dc = Session.Central(Session.Catalogue());
      // Version 2.4 has no exact entry but lies in version 22's range. Version 3.1 lies outside
      // every range, so it also gets version 22, the newest, and is marked RestrictedDevice. It
      // uses serial 4712 so that it does not share the first device's serial.
      int inRange = Session.Connect(dc, "2.4");
      int outside = Session.Connect(dc, "3.1", serial: 4712);

      Assert.Equal(22, dc.GetDAOGeraetSimpleAtIndex(inRange).dAODeviceFamilyVersions.FamVersion_ID);
      Assert.False(dc.GetDAOGeraetSimpleAtIndex(inRange).RestrictedDevice);
      Assert.Equal(22, dc.GetDAOGeraetSimpleAtIndex(outside).dAODeviceFamilyVersions.FamVersion_ID);
      Assert.True(dc.GetDAOGeraetSimpleAtIndex(outside).RestrictedDevice);
    }

    [Fact]
    public void DeviceMissingFromTheCatalogueIsCompleteButNotListed()
    {
      var dc = Session.Central(Session.Catalogue());
      // Visu 9 has no catalogue entry: the data still count as complete, no parameter version is
      // found, and there is no active device.
      int i = Session.Connect(dc, visu: 9);

      Assert.True(dc.GetDataComplete(i));
      Assert.False(dc.GetDAOGeraetSimpleAtIndex(i).NotListedInDatabase);
      Assert.Null(dc.GetDAOGeraetSimpleAtIndex(i).dAOParaDeviceVersion);
      Assert.Null(dc.GetActiveDAODeviceSimple());
    }

    [Fact]
    public void SeveralParameterVersionsWaitForThePeFileNumber()
    {
      // Adds another parameter version for the same device, version, DP_ID and VISU_ID, differing
      // only in ConfigFile_PE 7, so two versions fit.
      var f = Session.Catalogue(new DBs.DAOParaDeviceVersion { Geraete_ID = 11, FamVersion_ID = 21, DP_ID = 2, VISU_ID = 3, ConfigFile_PE = 7 });
      var dc = Session.Central(f);
      var link = new Stubs.RecordingCommUSB();
      dc.SetIConn(link);
      int i = Session.Connect(dc);

      Assert.False(dc.GetDataComplete(i));
      // While the choice is open, the session sends exactly one ParaLesen command for parameter
      // 926 with value 0 over the recording link.
      Assert.Equal((Helpers.KOMMANDO.ParaLesen, 926, 0), Assert.Single(link.Sent));
      // Setting PE_Filenummer by hand plays the device's answer.
      dc.GetDAOGeraetSimpleAtIndex(i).dAODevice.PE_Filenummer = "7";
      // Completion arrives asynchronously. SpinUntil's result is ignored, so if it takes longer
      // than 3000 ms the next assertion fails.
      SpinWait.SpinUntil(() => dc.GetDataComplete(i), 3000);
      Assert.Equal(7, dc.GetDAOGeraetSimpleAtIndex(i).dAOParaDeviceVersion.ConfigFile_PE);
    }

    [Fact]
    public void UnknownOldAndSelectedDevicesTakeTheirOwnCataloguePaths()
    {
      var dc = Session.Central(Session.Catalogue());
      dc.SetConnectTyp(EnumConnectTyp.ConnectUSB);
      // ID 2 leads to the old ES path, as the assertions below show. The two devices created with
      // 0 take different paths only through the steps that follow.
      int unknown = dc.AddNewDeviceSimpleWithID(0);
      int oldES = dc.AddNewDeviceSimpleWithID(2);
      int selected = dc.AddNewDeviceSimpleWithID(0);
      foreach (var (i, artNr) in new[] { (unknown, 7), (oldES, 0) })
      {
        var raw = dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceRawData;
        dc.GetDAOGeraetSimpleAtIndex(i).DeviceVersion = "1.0";
        // 3 << 8 is 768, whose high byte is 3. The article number is 7 for the unknown device and
        // 0 for the old ES device. SetDAODeviceSimpleTelegrams then evaluates the three registers.
        raw.GetDiagnoseRegisterAtIndex(0).SetValues(3 << 8, artNr, new byte[] { 0, 50 });
        raw.GetDiagnoseRegisterAtIndex(1).SetValues(12, 0, new byte[0]);
        raw.GetDiagnoseRegisterAtIndex(7).SetValues(1, 0, new byte[0]);
        dc.SetDAODeviceSimpleTelegrams(i);
      }
      dc.GetDAOGeraetSimpleAtIndex(selected).ArticleNr = "xx R 007 S005";
      // The selected device gets its article number directly and skips the registers.
      dc.SetDAODeviceSimpleDeviceSelection(selected);

      var u = dc.GetDAOGeraetSimpleAtIndex(unknown);
      // The unknown device keeps XXX for the article-number part it cannot name, falls back to
      // version 21 and is restricted.
      Assert.Equal((EnumDeviceTyp.UndefinedDevice, "xx R 007 XXX", 21, true, true), (u.dAODevice.DeviceTyp, u.ArticleNr, u.dAODeviceFamilyVersions.FamVersion_ID, u.NotListedInDatabase, u.RestrictedDevice));
      var o = dc.GetDAOGeraetSimpleAtIndex(oldES);
      Assert.Equal((EnumDeviceTyp.oldES, 11, 1, true), (o.dAODevice.DeviceTyp, o.dAODeviceList.Geraete_ID, o.dAODeviceFamily.GeraeteFam_ID, o.NotListedInDatabase));
      var s = dc.GetDAOGeraetSimpleAtIndex(selected);
      // The selection path is expected to set PE_Filenummer to "0" and to mark the data complete
      // without waiting for the device.
      Assert.Equal((EnumDeviceTyp.DeviceSelection, 22, 2, 3, "0", true), (s.dAODevice.DeviceTyp, s.dAOParaDeviceVersion.FamVersion_ID, s.dAODevice.DP_ID, s.Visu_ID, s.dAODevice.PE_Filenummer, s.NotListedInDatabase));
      Assert.True(s.IsDataComplete);
    }

    [Fact]
    public void RegistersWithoutSymbolOrRegister9GiveMarkedArticleNumber()
    {
      // An entry with an empty Artikelnr, which AddNewDeviceSimpleWithID(0) picks as Geraete_ID
      // 12.
      var dc = Session.Central(Session.Catalogue(new DBs.DAODeviceList { Geraete_ID = 12, Fam_ID = 1, Artikelnr = "", AppVariante = 1 }));
      int i = dc.AddNewDeviceSimpleWithID(0);
      Assert.Equal(12, dc.GetDAOGeraetSimpleAtIndex(i).dAODeviceList.Geraete_ID);
      dc.SetArticelNr(new byte[] { 0, 65 }, 42, i);
      // The number 42 is padded to three digits; the unreadable parts appear as X and XXX, and the
      // device gets DP_ID 99.
      Assert.Equal("xx X 042 XXX", dc.GetArticelNr(i));
      Assert.Equal(99, dc.GetDAOGeraetSimpleAtIndex(i).dAODevice.DP_ID);
    }
  }
}
