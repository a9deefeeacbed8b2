/*
 * The diagnostic registers a device has reported, by register number. A register that was never
 * reported is created empty on first access, so its getters answer "no value".
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAODeviceRawData
  {
    private readonly Dictionary<int, DAODiagnoseRegister> register = new Dictionary<int, DAODiagnoseRegister>();

    public DAODiagnoseRegister GetDiagnoseRegisterAtIndex(int index)
    {
      lock (register)
      {
        if (!register.TryGetValue(index, out DAODiagnoseRegister r))
        {
          r = new DAODiagnoseRegister();
          register[index] = r;
        }
        return r;
      }
    }
  }
}
