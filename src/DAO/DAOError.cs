/*
 * One entry of a device's error memory: the code and extra memory as read, and the texts and times
 * that SetErrorDetails, SetTimeDiff and SetTimeAbsolut fill in.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAOError
  {
    public string ErrorCode { get; set; }
    public string Zusatzspeicher { get; set; }
    public string ErrorMessageShort { get; set; }
    public string ErrorMessageLong { get; set; }
    /// <summary>
    /// 0 = red, 1 = yellow, 2 = green.
    /// </summary>
    public int ErrorType { get; set; }
    public string FreierWert { get; set; }
    public string Greater_sign { get; set; }
    public string TimeDiff { get; set; }
    public string TimeAbsolut { get; set; }
    public long timeDiffAbsolute { get; set; }
  }
}
