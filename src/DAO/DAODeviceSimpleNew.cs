/*
 * One connected device of the session: what its registers said (article, version, Visu_ID), its
 * raw register data, its catalogue entries once identified, its pages and its live chart.
 */
using XamarinDatalayerPCL.DBs;

namespace XamarinDatalayerPCL.DAO
{
  public class DAODeviceSimpleNew
  {
    public int Address { get; set; }
    public string ArticleName { get; set; }
    public string ArticleNr { get; set; }
    public string ArticleNameHeader { get; set; }
    public string SerialNumberHeader { get; set; }
    public string DeviceVersion { get; set; }
    public string FamArtikel { get; set; }
    public bool IsDataComplete { get; set; }
    public int LapCounter { get; set; }
    public long TimeStamp { get; set; }
    public int VariantNr { get; set; }
    public int Visu_ID { get; set; }
    public int Device_ID { get; set; }
    public bool NotListedInDatabase { get; set; }
    public bool RestrictedDevice { get; set; }

    public DAODevice dAODevice { get; set; }
    public DAODeviceList dAODeviceList { get; set; }
    public DAODeviceFamily dAODeviceFamily { get; set; }
    public DAODeviceFamilyVersions dAODeviceFamilyVersions { get; set; }
    public DAOParaDeviceVersion dAOParaDeviceVersion { get; set; }
    public DAODeviceRawData dAODeviceRawData { get; set; }
    public List<DAOPage> dAOPages { get; set; }
    public List<DAOParaRegister> dAOParaRegister { get; set; }
    public DiagrammData liveData { get; set; }
  }
}
