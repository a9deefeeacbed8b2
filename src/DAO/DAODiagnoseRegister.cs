/*
 * One diagnostic register: two 16-bit halves (value1 = R1, value2 = R2) and the raw message they
 * came in. long.MaxValue stands for "no value" until the device has reported the register.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAODiagnoseRegister
  {
    private long value1 = long.MaxValue;
    private long value2 = long.MaxValue;
    private byte[] lastMessage = new byte[0];
    private bool isValue;

    public void SetValues(long v1, long v2, byte[] message)
    {
      value1 = v1;
      value2 = v2;
      lastMessage = message ?? new byte[0];
      isValue = true;
    }

    public bool GetIsValue()
    {
      return isValue;
    }

    /// <summary>
    /// Both halves as one number, R2 in the upper 16 bits.
    /// </summary>
    public long GetValue()
    {
      return isValue ? (value2 << 16) | value1 : long.MaxValue;
    }

    public long GetValue1()
    {
      return value1;
    }

    public long GetValue2()
    {
      return value2;
    }

    public byte[] GetLastMessage()
    {
      return lastMessage;
    }

    public int GetBitStatus1(int bit)
    {
      return (int)((value1 >> bit) & 1);
    }

    public int GetBitStatus2(int bit)
    {
      return (int)((value2 >> bit) & 1);
    }

    /// <summary>
    /// The four bits of R1 from bit start upwards.
    /// </summary>
    public int Get4BitStatus1(int start)
    {
      return (int)((value1 >> start) & 0xF);
    }

    public int Get4BitStatus2(int start)
    {
      return (int)((value2 >> start) & 0xF);
    }

    public int Get3BitStatus1(int start)
    {
      return (int)((value1 >> start) & 0x7);
    }

    public int Get3BitStatus2(int start)
    {
      return (int)((value2 >> start) & 0x7);
    }

    public int GetLowNibble1()
    {
      return (int)(value1 & 0xF);
    }

    public int GetHighNibble1()
    {
      return (int)((value1 >> 4) & 0xF);
    }

    public int GetLowNibble2()
    {
      return (int)(value2 & 0xF);
    }

    public int GetHighNibble2()
    {
      return (int)((value2 >> 4) & 0xF);
    }
  }
}
