/*
 * Holds one live reading keyed by ParameterID, with value, minimum and maximum kept as strings.
 * Each constructor assigns through the properties, so every stored value passes through the
 * inherited SetProperty. Any exception raised there is logged under TAG with a constructor suffix
 * instead of leaving the constructor.
 */
using System;
using System.ComponentModel;
using XamarinDatalayerPCL.Base;
using XamarinDatalayerPCL.Misc;

namespace XamarinDatalayerPCL.DAO
{
  public class DAOLiveParameter : ChangeProperty
  {
    public int ParameterID;
    public String TelegrammData;

    /// <summary>
    /// Shown until a reading is stored; the two-argument constructors leave Min and Max at this
    /// placeholder.
    /// </summary>
    private String _Value = "--";
    private String _Min = "--";
    private String _Max = "--";

    public static readonly string TAG = "XamarinDatalayerPCL.DAO.DAOLiveParameter";

    // Property-Changed-Event
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // The null-conditional call skips raising when no handler is attached to this class's own
      // event.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public DAOLiveParameter(int ID, int value)
    {
      try
      {
        ParameterID = ID;
        // An int reading is stored as its decimal text, so 42 becomes "42".
        Value = value.ToString();
      }
      catch (Exception err)
      {
        INTError.ErrEintrag(TAG + ".DAOLiveParameter_1", err);
      }
    }

    public DAOLiveParameter(int ID, String value)
    {
      try
      {
        ParameterID = ID;
        Value = value;
      }
      catch (Exception err)
      {
        INTError.ErrEintrag(TAG + ".DAOLiveParameter_2", err);
      }
    }

    public DAOLiveParameter(int ID, String value, String min, String max)
    {
      try
      {
        ParameterID = ID;
        Value = value;
        Min = min;
        Max = max;
      }
      catch (Exception err)
      {
        INTError.ErrEintrag(TAG + ".DAOLiveParameter_2", err);
      }
    }


    public String Value
    {
      get
      {
        return _Value;
      }

      set
      {
        SetProperty(ref _Value, value);

      }
    }

    public String Min
    {
      get { return _Min; }
      set
      {
        SetProperty(ref _Min, value);
      }
    }

    public String Max
    {
      get { return _Max; }
      set
      {
        SetProperty(ref _Max, value);
      }
    }
  }
}
