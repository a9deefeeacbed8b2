/*
 * Matches each connected device, by its index in daoFactory, to the catalogue in diagnosticDB, and
 * reads and writes per-device values. The three SetUp methods are the setup paths. Each takes the
 * device's raw diagnostic registers or stored article number and walks a chain of lookups: device
 * list, family, family version and parameter version. It stores each result on the device object
 * that daoFactory returns for that index, flags the device through daoFactory, and ends with
 * IsDataComplete. The remaining methods set those catalogue objects directly, write customer,
 * location, system and description text to a local SQLite database keyed by DP_ID, article number
 * and serial number, find or add devices by DP_ID, and read single register values. Every method
 * catches its own exceptions, logs them through INTError.ErrEintrag and returns a default, so
 * callers never see a throw.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using XamarinDatalayerPCL.DAO;
using XamarinDatalayerPCL.Enums;
using XamarinDatalayerPCL.Interfaces;
using XamarinDatalayerPCL.DBs;

namespace XamarinDatalayerPCL.Misc
{
    public partial class DataCentral
    {
        #region unknown Device
        /// <summary>
        /// Builds an undefined device from its registers: serial number from register 1, Visu_ID
        /// from the high byte of register 0 value 1, and article number from register 0 value 2 via
        /// GetArtHNr. For article numbers 0 to 999 it also syncs the device with the local
        /// database. It then resolves family, device list, family version and parameter version in
        /// that order, because each lookup needs an ID from the one before. An exception at any
        /// step skips everything after it, including IsDataComplete.
        /// </summary>
        private void SetUpUnknownDevice(int DeviceIndex)
        {
            try
            {
                DAODeviceRawData xDAORohdaten = daoFactory.GetDAORohdatenAtIndex(DeviceIndex);
                DAODeviceSimpleNew daoGeraet = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);
                daoGeraet.dAODevice.Seriennr = (int)xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetValue();
                daoGeraet.Visu_ID             = Helpers.GetHighByte(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue1());
                daoGeraet.dAODevice.DeviceTyp = EnumDeviceTyp.UndefinedDevice;
                int artNr                     = Helpers.GetArtHNr(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue2());
                // The raw bytes of register 0 are logged before the range check, so they appear in
                // the log even for out-of-range article numbers.
                INTError.LogEintragen("Byte fuer visuID + ArtikelNr: " +
                    Helpers.Message2string(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage()));
                // The range is inclusive, 0 to 999. Outside it, SetArticelNr, SetFamArtikel and
                // the local database sync are skipped, and the family lookup below uses whatever
                // FamArtikel the object already holds.
                if (artNr >= 000 && artNr <= 999)
                {

                    // The article and family-article come from the same register 0 message as
                    // artNr. SetFamArtikel must run before the family lookup further down, which
                    // reads FamArtikel.
                    SetArticelNr(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage(), artNr,
                                 DeviceIndex);
                    SetFamArtikel(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage(), artNr,
                                 DeviceIndex);

                    // The PTC defaults are set before the database lookup, so a newly stored
                    // record and the in-memory device agree. A stored record found below
                    // overwrites them.
                    daoGeraet.dAODevice.Motortyp = EnumMotorTyp.PTC;

                    daoGeraet.dAODevice.HeissgasTyp = EnumEinzelTyp.PTC;

                    daoGeraet.dAODevice.OelTyp = EnumEinzelTyp.PTC;

                    // Suche ob das Gerät bereits in der lokalen Datenbank ist
                    LocalDatabase myDB      = new LocalDatabase(intspectorImpl);
                    // The record is keyed by the triple DP_ID, article number and serial number. A
                    // device with the same DP_ID and serial but another article number counts as a
                    // different record.
                    DAODevice? storedDevice = myDB.getDevice(daoGeraet.dAODevice.DP_ID, artNr, daoGeraet.dAODevice.Seriennr);
                    // When no record exists, one is created with PTC types and empty description,
                    // system, customer and location. Otherwise the stored types and text fields
                    // are copied onto this device.
                    if (storedDevice == null)
                    {
                        //Gerät in die lokale Datenbank schreiben
                        myDB.addDevice(daoGeraet.dAODevice.DP_ID, artNr, daoGeraet.dAODevice.Seriennr, EnumMotorTyp.PTC, EnumEinzelTyp.PTC, EnumEinzelTyp.PTC, "", "", "", "");
                    }
                    else
                    {
                        //Daten vom Gerät kopieren
                        daoGeraet.dAODevice.Motortyp    = storedDevice.Motortyp;
                        daoGeraet.dAODevice.HeissgasTyp = storedDevice.HeissgasTyp;
                        daoGeraet.dAODevice.OelTyp      = storedDevice.OelTyp;
                        daoGeraet.dAODevice.Bezeichnung = storedDevice.Bezeichnung;
                        daoGeraet.dAODevice.anlage      = storedDevice.anlage;
                        daoGeraet.dAODevice.kunde       = storedDevice.kunde;
                        daoGeraet.dAODevice.standort    = storedDevice.standort;
                    }            
                }
                // The family is found through FamArtikel. A null result skips the whole chain, and
                // the device ends up in the "missing" branch of the final check.
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily =
                    diagnosticDB.GetDeviceFamilyViaFamArtikel(daoGeraet.FamArtikel);
                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily != null)
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList =
                        diagnosticDB.GetDevice(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).ArticleNr,
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID, appVariante);
                    // When the exact match by article number returns null, any device of the
                    // family is used. Only a non-null result from that fallback marks the device
                    // as restricted.
                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null)
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList =
                            diagnosticDB.GetDeviceViaFamID(
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID, appVariante);
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                        {
                            daoFactory.SetRestrictedDevice(DeviceIndex, true);
                        }

                    }

                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                    {
                        // The first attempt matches the family version by the family ID and the
                        // device's version string together.
                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions =
                            diagnosticDB.GetDeviceFamilyVersion(
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID,
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex)
                                          .DeviceVersion);
                        // Fallback for a version string with no direct match: all versions of the
                        // family are sorted by ascending vonVersion, and the entry with the
                        // highest vonVersion is taken as the default. A null list throws in
                        // OrderBy, and an empty list throws at the Count - 1 index. Both are
                        // caught below.
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null)
                        {
                            List<DAODeviceFamilyVersions> listDAODeviceFamilyVersions =
                                diagnosticDB.GetAllDeviceFamilyVersions(daoFactory
                                                                            .GetDAOGeraetSimpleAtIndex(
                                                                                DeviceIndex)
                                                                            .dAODeviceFamily.GeraeteFam_ID);
                            listDAODeviceFamilyVersions =
                                listDAODeviceFamilyVersions.OrderBy(o => o.vonVersion).ToList();
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = listDAODeviceFamilyVersions[listDAODeviceFamilyVersions.Count - 1];
                            // The version string is parsed with the invariant culture, so "2.3"
                            // reads as 2.3 on any device locale. An empty string throws a
                            // FormatException, and the catch then leaves IsDataComplete unset.
                            double DoubleVersion = Convert.ToDouble(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).DeviceVersion, CultureInfo.InvariantCulture);
                            bool found  = false;
                            foreach (DAODeviceFamilyVersions familyVersion in listDAODeviceFamilyVersions)
                            {
                                // Both bounds are inclusive, and the first range in ascending
                                // order wins. With ranges 1.0–1.9 and 2.0–2.9, version "2.3"
                                // selects the second range.
                                if (DoubleVersion >= familyVersion.vonVersion && DoubleVersion <= familyVersion.bisVersion)
                                {
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = familyVersion;
                                    found = true;
                                    break;
                                }
                            }
                            // With no range containing the version, for example "3.5" with the
                            // ranges above, the highest-starting entry is kept and the device is
                            // marked restricted.
                            if (!found)
                            {
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions = listDAODeviceFamilyVersions[listDAODeviceFamilyVersions.Count - 1];
                                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions != null)
                                {
                                    daoFactory.SetRestrictedDevice(DeviceIndex, true);
                                }
                            }
                        }
                        // The parameter version needs both the device ID from the device list and
                        // the family version ID.
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions != null)
                        {
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion =
                                diagnosticDB.GetParaDeviceVersion(
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList.Geraete_ID,
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex)
                                              .dAODeviceFamilyVersions.FamVersion_ID);
                        }
                    }
                }

                // A device is classified by its four catalogue objects.
                // SetDeviceNotListedInDatabase gets false if any of them is null and true only
                // when all four were resolved.
                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion == null)
                {
                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, false);
                }
                else
                {
                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, true);
                    // When no device is active yet, index 0 becomes active, which is not
                    // necessarily DeviceIndex.
                    if (daoFactory.GetAktivesDAOGeraetSimple() == null)
                    {
                        daoFactory.SetAktivesDAOGeraetSimple(0);
                    }
                }
                // This is set whether or not the lookups succeeded. It is skipped only when an
                // exception occurred earlier.
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).IsDataComplete = true;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetUpUnknownDevice", ex);
            }
        }

        /// <summary>
        /// Sets up a device of type oldES from its registers, taking serial number and Visu_ID as
        /// in SetUpUnknownDevice. Unlike that path, it does not touch the local database or set the
        /// restricted flag. Its lookup chain starts at the parameter version, found from Visu_ID
        /// and DP_ID.
        /// </summary>
        private void SetUpOldES(int DeviceIndex)
        {
            try
            {
                DAODeviceRawData xDAORohdaten = daoFactory.GetDAORohdatenAtIndex(DeviceIndex);
                DAODeviceSimpleNew daoGeraet = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);
                daoGeraet.dAODevice.Seriennr = (int)xDAORohdaten.GetDiagnoseRegisterAtIndex(1).GetValue();
                daoGeraet.Visu_ID = Helpers.GetHighByte(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue1());
                daoGeraet.dAODevice.DeviceTyp = EnumDeviceTyp.oldES;
                Helpers.GetArtHNr(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetValue2());
                xDAORohdaten.GetDiagnoseRegisterAtIndex(7).GetValue2();
                INTError.LogEintragen("Byte fuer visuID + ArtikelNr: " +
                    Helpers.Message2string(xDAORohdaten.GetDiagnoseRegisterAtIndex(0).GetLastMessage()));
                // Order of the chain: parameter version gives Geraete_ID for the device list, the
                // device list gives Fam_ID for the family, and the family ID with appVariante
                // gives the family version. Each step runs only when the previous one returned
                // non-null.
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion =
                    diagnosticDB.GetParaDeviceVersionViaVisuID(daoGeraet.Visu_ID, daoGeraet.dAODevice.DP_ID);
                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion != null)
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList =
                        diagnosticDB.GetDeviceViaDeviceID(
                            daoFactory
                               .GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion
                               .Geraete_ID);
                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                    {
                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily =
                            diagnosticDB.GetDeviceFamilyViaGeraeteFamID(
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList.Fam_ID);
                        if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily != null)
                        {
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions =
                                diagnosticDB.GetDeviceFamilyVersionViaFamilyID(
                                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily.GeraeteFam_ID,appVariante);
                        }
                    }
                }

                // Same four-object classification and active-device default as in
                // SetUpUnknownDevice.
                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion == null)
                {
                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, false);
                }
                else
                {
                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, true);
                    if (daoFactory.GetAktivesDAOGeraetSimple() == null)
                    {
                        daoFactory.SetAktivesDAOGeraetSimple(0);
                    }
                }
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).IsDataComplete = true;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetUpOldES", ex);
            }
        }

        /// <summary>
        /// Sets up a device of type DeviceSelection from the ArticleNr already stored on the device
        /// object rather than from registers. On success it copies DP_ID, Visu_ID and the PE config
        /// file number from the catalogue onto the device.
        /// </summary>
        private void SetUpDeviceSelection(int DeviceIndex)
        {
            try
            {
                DAODeviceSimpleNew daoGeraet = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex);
                daoGeraet.dAODevice.DeviceTyp = EnumDeviceTyp.DeviceSelection;
                // The device list is looked up by article number and appVariante. A null result
                // leaves the other three catalogue objects as they were, and the final check then
                // decides with those values.
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList = diagnosticDB.GetDevice(daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).ArticleNr,appVariante);
                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList != null)
                {
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily =
                        diagnosticDB.GetDeviceFamiliy(
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList.Fam_ID);
                    if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily != null)
                    {
                        List<DAODeviceFamilyVersions> listDAODeviceFamilyVersions =
                            diagnosticDB.GetAllDeviceFamilyVersions(daoFactory
                                                                        .GetDAOGeraetSimpleAtIndex(DeviceIndex)
                                                                        .dAODeviceFamily.GeraeteFam_ID);
                        // No version string is compared here. The versions are sorted by
                        // descending vonVersion and the first is taken, so for entries starting at
                        // 1.0, 2.0 and 3.0 the 3.0 entry is chosen. A null or empty list skips
                        // this block.
                        if (listDAODeviceFamilyVersions != null && listDAODeviceFamilyVersions.Count > 0)
                        {
                            listDAODeviceFamilyVersions =
                                listDAODeviceFamilyVersions.OrderByDescending(o => o.vonVersion).ToList();
                            daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions =
                                listDAODeviceFamilyVersions[0];
                            if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions !=
                                null)
                            {
                                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion =
                                    diagnosticDB.GetParaDeviceVersion(
                                        daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList
                                                  .Geraete_ID,
                                        daoFactory
                                           .GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions
                                           .FamVersion_ID);
                            }
                        }
                    }
                }

                if (daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamily == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceList == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAODeviceFamilyVersions == null ||
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion == null)
                {
                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, false);
                }
                else
                {
                    // The device's identity fields are filled from the catalogue only when all
                    // four objects resolved. In the other branch DP_ID, Visu_ID and PE_Filenummer
                    // keep their previous values.
                    daoGeraet.dAODevice.DP_ID       = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion.DP_ID;
                    daoGeraet.Visu_ID               = daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion.VISU_ID;
                    daoGeraet.dAODevice.PE_Filenummer =
                    daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).dAOParaDeviceVersion.ConfigFile_PE.ToString();

                    daoFactory.SetDeviceNotListedInDatabase(DeviceIndex, true);
                    if (daoFactory.GetAktivesDAOGeraetSimple() == null)
                    {
                        daoFactory.SetAktivesDAOGeraetSimple(0);
                    }
                }
                daoFactory.GetDAOGeraetSimpleAtIndex(DeviceIndex).IsDataComplete = true;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetUpDeviceSelection", ex);
            }
        }

        /// <summary>
        /// Replaces the device-list object of the device at GeräteIndex. An invalid index is logged
        /// and nothing changes.
        /// </summary>
        public void SetDAODeviceList(DAODeviceList dAODeviceList, int GeräteIndex)
        {
            try
            {
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODeviceList = dAODeviceList;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetDAODeviceList", ex);
            }
        }

        /// <summary>
        /// Replaces the family object of the device at GeräteIndex. Errors are logged only.
        /// </summary>
        public void SetDAODeviceFamily(DAODeviceFamily dAODeviceFamily, int GeräteIndex)
        {
            try
            {
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODeviceFamily = dAODeviceFamily;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetDAODeviceFamily", ex);
            }
        }

        /// <summary>
        /// Replaces the parameter-version object of the device at GeräteIndex. Errors are logged
        /// only.
        /// </summary>
        public void SetDAOParaDeviceVersion(DAOParaDeviceVersion dAOParaDeviceVersion, int GeräteIndex)
        {
            try
            {
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAOParaDeviceVersion = dAOParaDeviceVersion;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetDAOParaDeviceVersion", ex);
            }
        }

        /// <summary>
        /// Replaces the family-version object of the device at GeräteIndex. Errors are logged only.
        /// </summary>
        public void SetDAODeviceFamilyVersions(DAODeviceFamilyVersions dAODeviceFamilyVersions, int GeräteIndex)
        {
            try
            {
                daoFactory.GetDAOGeraetSimpleAtIndex(GeräteIndex).dAODeviceFamilyVersions = dAODeviceFamilyVersions;
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetDAODeviceFamilyVersions", ex);
            }
        }

        /// <summary>
        /// Returns value 1 of the diagnostic register at Adresse for the given device. It returns 0
        /// both when the register holds long.MaxValue, which the code treats as "no value", and
        /// when the read fails.
        /// </summary>
        public int GetIntValue1(int Adresse, int GeräteIndex)
        {
            int resInt = 0;
            try
            {
                long resLong = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(Adresse).GetValue1();
                if (resLong != long.MaxValue)
                {
                    resInt = (int)resLong;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetIntValue1", ex);
            }
            return resInt;
        }
        #endregion

        /// <summary>
        /// Stores the customer text in the local database. This and the next three setters share
        /// one rule: the record is keyed by DP_ID, article number and serial number, and nothing is
        /// written when the serial equals long.MaxValue. Each call opens its own LocalDatabase.
        /// </summary>
        public void SetCustomer(string text, int deviceIndex)
        {
            try
            {
                DAODeviceSimpleNew geraet = daoFactory.GetDAOGeraetSimpleAtIndex(deviceIndex);
                long snr                  = geraet.dAODevice.Seriennr;
                if (snr != long.MaxValue)
                {
                    LocalDatabase myDB = new LocalDatabase(intspectorImpl);
                    myDB.setKunde(geraet.dAODevice.DP_ID, geraet.dAODevice.Artikelnr, (int) snr, text);
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetCustomer", ex);
            }
        }

        /// <summary>
        /// Stores the location text under the same key and serial check as SetCustomer.
        /// </summary>
        public void SetLocation(string text, int deviceIndex)
        {
            try
            {
                DAODeviceSimpleNew geraet = daoFactory.GetDAOGeraetSimpleAtIndex(deviceIndex);
                long snr                  = geraet.dAODevice.Seriennr;
                if (snr != long.MaxValue)
                {
                    LocalDatabase myDB = new LocalDatabase(intspectorImpl);
                    myDB.setStandort(geraet.dAODevice.DP_ID, geraet.dAODevice.Artikelnr, (int) snr, text);
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetLocation", ex);
            }
        }

        /// <summary>
        /// Stores the system text under the same key and serial check as SetCustomer.
        /// </summary>
        public void SetSystem(string text, int deviceIndex)
        {
            try
            {
                DAODeviceSimpleNew geraet = daoFactory.GetDAOGeraetSimpleAtIndex(deviceIndex);
                long snr                  = geraet.dAODevice.Seriennr;
                if (snr != long.MaxValue)
                {
                    LocalDatabase myDB = new LocalDatabase(intspectorImpl);
                    myDB.setAnlage(geraet.dAODevice.DP_ID, geraet.dAODevice.Artikelnr, (int) snr, text);
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetSystem", ex);
            }
        }

        /// <summary>
        /// Stores the description text under the same key and serial check, then rebuilds the
        /// device's serial-number header in DeviceDescription mode.
        /// </summary>
        public void SetDescription(string text, int deviceIndex)
        {
            try
            {
                DAODeviceSimpleNew geraet = daoFactory.GetDAOGeraetSimpleAtIndex(deviceIndex);
                long snr                  = geraet.dAODevice.Seriennr;
                if (snr != long.MaxValue)
                {
                    LocalDatabase myDB = new LocalDatabase(intspectorImpl);
                    myDB.setBezeichnung(geraet.dAODevice.DP_ID, geraet.dAODevice.Artikelnr, (int) snr, text);
                    // The header is rebuilt only after the description has been written.
                    SetSerialNumberHeader(GetSerialNumber(deviceIndex).ToString(), deviceIndex,EnumSerialNumber.DeviceDescription);
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".SetDescription", ex);
            }
        }

        /// <summary>
        /// Scans the device list in order and returns the index of the first device whose DP_ID
        /// equals kennung. Entries without a dAODevice are skipped but still counted, so the index
        /// matches the list position. Returns -1 when nothing matches or the scan fails.
        /// </summary>
        public int GetDeviceIndexWithID(int kennung)
        {
            int resInt = -1;
            try
            {
                // in den Gerätedaten nachsehen ob das Gerät (Kennung) schon bekannt ist
                int i = 0;
                foreach (DAODeviceSimpleNew devicesimple in daoFactory.GetAllDAOGeraete())
                {
                    if (devicesimple.dAODevice != null)
                    {
                        if (devicesimple.dAODevice.DP_ID == kennung)
                        {
                            resInt = i;
                            break;
                        }
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetDeviceIndexWithID", ex);
            }
            return resInt;
        }

        /// <summary>
        /// Creates a device object for DP_ID kennung with placeholder fields and a fresh raw-data
        /// block, and returns the device count taken before the add as its index. It returns -1
        /// only when reading that count fails.
        /// </summary>
        public int AddNewDeviceSimpleWithID(int kennung)
        {
            int index = -1;
            try
            {
                index = daoFactory.GetAllDAOGeraete().Count;
                DAODeviceSimpleNew deviceSimple = new DAODeviceSimpleNew()
                {
                    Address = Helpers.MAXZAEHLER,
                    ArticleName = "",
                    ArticleNr = "",
                    IsDataComplete = false,
                    DeviceVersion = "",
                    LapCounter = 0,
                    dAOPages = null,
                    TimeStamp = DateTime.Now.Ticks,
                    VariantNr = Helpers.MAXZAEHLER,
                    Visu_ID = Helpers.MAXZAEHLER
                };
                DAODeviceRawData newRaw = new DAODeviceRawData();
                deviceSimple.dAODeviceRawData = newRaw;
                // The family-article is set from the new, not yet read raw-data block and the
                // index computed above.
                int artNr = Helpers.GetArtHNr(newRaw.GetDiagnoseRegisterAtIndex(0).GetValue2());
                SetFamArtikel(newRaw.GetDiagnoseRegisterAtIndex(0).GetLastMessage(), artNr, index);
                DAODevice device = new DAODevice()
                {
                    Artikelnr = Helpers.MAXZAEHLER,
                    Bezeichnung = "",
                    DP_ID = kennung,
                    Seriennr = Helpers.MAXZAEHLER,
                    Id = Helpers.MAXZAEHLER,
                    Motortyp = EnumMotorTyp.WertNichtGesetzt,
                    OelTyp = EnumEinzelTyp.WertNichtGesetzt,
                    HeissgasTyp = EnumEinzelTyp.WertNichtGesetzt
                };
                // The catalogue lookup uses the article number of the device returned by
                // GetActualDevice(), not that of the new device. A null device list leaves family,
                // parameter version and family version unset.
                deviceSimple.dAODeviceList = diagnosticDB.GetDevice(GetArticelNr(GetActualDevice()), appVariante);
                if (deviceSimple.dAODeviceList != null)
                {
                    deviceSimple.dAODeviceFamily =
                        diagnosticDB.GetDeviceFamiliy(deviceSimple.dAODeviceList.Fam_ID);
                    // Here the parameter version is found by device ID alone, and the family
                    // version by the parameter version's FamVersion_ID; without a parameter
                    // version the family version stays unset.
                    deviceSimple.dAOParaDeviceVersion =
                        diagnosticDB.GetParaDeviceVersion(deviceSimple.dAODeviceList.Geraete_ID);
                    if (deviceSimple.dAOParaDeviceVersion != null)
                        deviceSimple.dAODeviceFamilyVersions =
                            diagnosticDB.GetDeviceFamilyVersion(deviceSimple.dAOParaDeviceVersion.FamVersion_ID);
                }

                // The DAODevice is attached just before the add, so the stored object carries
                // DP_ID = kennung.
                deviceSimple.dAODevice = device;
                daoFactory.AddDAOGeraetSimple(deviceSimple);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".AddNewDeviceSimpleWithID", ex);
            }
            return index;
        }

        /// <summary>
        /// A device counts as parameterisable when value 1 of register 9 is above 9999 and is not
        /// the long.MaxValue "no value" marker. For example, 12000 gives true and 9999 gives false.
        /// </summary>
        public bool GetIsParameterisable(int GeräteIndex)
        {
            bool resBool = false;
            try
            {
                long val = daoFactory.GetDAORohdatenAtIndex(GeräteIndex).GetDiagnoseRegisterAtIndex(9).GetValue1();

                if (val > 9999 && val != long.MaxValue)
                {
                    resBool = true;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetIsParameterisable", ex);
            }
            return resBool;
        }

        /// <summary>
        /// Works on the active device. It refreshes that device's parameter version and family
        /// version from diagnosticDB, which overwrites the stored objects, then checks the family
        /// version's functional extensions for Flashcode. Returns false when diagnosticDB is null
        /// or any step throws.
        /// </summary>
        public bool HasFlashcode(int Geraeteindex)
        {
            bool res = false;
            try
            {
                if (diagnosticDB != null)
                {
                    DAODeviceSimpleNew dAODeviceSimple = daoFactory.GetAktivesDAOGeraetSimple();
                    dAODeviceSimple.dAOParaDeviceVersion = diagnosticDB.GetParaDeviceVersion(dAODeviceSimple.dAODeviceList.Geraete_ID);
                    dAODeviceSimple.dAODeviceFamilyVersions = diagnosticDB.GetDeviceFamilyVersion(dAODeviceSimple.dAOParaDeviceVersion.FamVersion_ID);
                    if (dAODeviceSimple.dAODeviceFamilyVersions.Funktionserweiterungen.Contains(EnumFunctionalExtensions.Flashcode))
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".HasFlashcode", ex);
            }
            return res;
        }


        /// <summary>
        /// Returns true only for the MX51Visio connection type. The index is not used in the
        /// decision.
        /// </summary>
        public bool GetIsDeviceListItem(int GeräteIndex, EnumConnectTyp typ)
        {
            bool res = false;
            try
            {
                if (typ == EnumConnectTyp.MX51Visio)
                {
                    res = true;
                }
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetIsParameterisable", ex);
            }
            return res;
        }

        /// <summary>
        /// Returns the telegram part computed by GetTel_Val, or int.MaxValue if that call throws.
        /// </summary>
        public int GetIDTelegrammPart(int GeräteIndex, int Tel_ID, int Tel_Val)
        {
            int resInt = int.MaxValue;
            try
            {
                resInt = GetTel_Val(GeräteIndex, Tel_ID, Tel_Val);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetIDTelegrammPart", ex);
            }
            return resInt;
        }

        /// <summary>
        /// Reads the telegram value given by the LogInfo's Tel_ID and Tel_Val and converts it with
        /// CalculateValueForLog. Returns double.MaxValue when either step throws.
        /// </summary>
        private double GetIDTelegrammPart(int GeräteIndex, LogInfo info)
        {
            double result = double.MaxValue;
            try
            {
                result = CalculateValueForLog(GetTel_Val(GeräteIndex, info.Tel_ID, info.Tel_Val), info);
            }
            catch (Exception ex)
            {
                INTError.ErrEintrag(TAG +".GetIDTelegrammPart", ex);
            }
            return result;
        }
    }
}
