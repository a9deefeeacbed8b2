/*
 * Holds the devices of a session in connection order and which of them is active. The index of a
 * device is also the index of its raw register data.
 */
namespace XamarinDatalayerPCL.DAO
{
  public class DAOFactory
  {
    private readonly List<DAODeviceSimpleNew> geraete = new List<DAODeviceSimpleNew>();

    /// <summary>
    /// -1 while no device is active.
    /// </summary>
    private int aktivesGeraet = -1;

    public void AddDAOGeraetSimple(DAODeviceSimpleNew geraet)
    {
      geraete.Add(geraet);
    }

    /// <summary>
    /// Throws for an index outside the list; the callers log that.
    /// </summary>
    public DAODeviceSimpleNew GetDAOGeraetSimpleAtIndex(int index)
    {
      return geraete[index];
    }

    /// <summary>
    /// Null for an index outside the list.
    /// </summary>
    public DAODeviceSimpleNew GetDAOGeraet(int index)
    {
      return index >= 0 && index < geraete.Count ? geraete[index] : null;
    }

    public int GetDAOGeraeteAnzahl()
    {
      return geraete.Count;
    }

    public List<DAODeviceSimpleNew> GetAllDAOGeraete()
    {
      return geraete;
    }

    public void SetAktivesDAOGeraetSimple(int index)
    {
      aktivesGeraet = index;
    }

    public DAODeviceSimpleNew GetAktivesDAOGeraetSimple()
    {
      return GetDAOGeraet(aktivesGeraet);
    }

    public int GetAktivesGeraetIndex()
    {
      return aktivesGeraet;
    }

    public DAODeviceRawData GetDAORohdatenAtIndex(int index)
    {
      return geraete[index].dAODeviceRawData;
    }

    public DAODeviceRawData GetAktiveDAORohdaten()
    {
      return GetDAORohdatenAtIndex(aktivesGeraet);
    }

    public void SetDeviceNotListedInDatabase(int index, bool value)
    {
      geraete[index].NotListedInDatabase = value;
    }

    public void SetRestrictedDevice(int index, bool value)
    {
      geraete[index].RestrictedDevice = value;
    }
  }
}
