/*
 * Checks that per-device settings written through one DataCentral come back when a second one over
 * the same Files reconnects the same device, while a device with another serial starts without
 * them.
 */
namespace XamarinDatalayerPCL.Tests
{
  public class LocalStoreTests
  {
    [Fact]
    public void SensorTypeAndCustomerAreKeptPerDevice()
    {
      var f = Session.Catalogue();
      var dc = Session.Central(f);
      int i = Session.Connect(dc);
      Assert.Equal(1, dc.GetSensorTyp(2, i));

      dc.SetSensorTyp(0, 2, i);
      dc.SetCustomer("ACME", i);
      dc.SetLocation("Hall 3", i);
      dc.SetSystem("Line 1", i);
      dc.SetDescription("Pump", i);

      // A fresh DataCentral sharing the same Files reopens the same database files, so only
      // persisted values can show up here.
      var again = Session.Central(f);
      int j = Session.Connect(again);
      var d = again.GetDAOGeraetSimpleAtIndex(j).dAODevice;
      Assert.Equal(Enums.EnumMotorTyp.WertNichtGesetzt, d.Motortyp);
      Assert.Equal(0, again.GetSensorTyp(2, j));
      Assert.Equal(1, again.GetSensorTyp(3, j));
      Assert.Equal(("ACME", "Hall 3", "Line 1", "Pump"), (d.kunde, d.standort, d.anlage, d.Bezeichnung));

      int other = Session.Connect(again, serial: 99);
      Assert.Null(again.GetDAOGeraetSimpleAtIndex(other).dAODevice.kunde);
    }
  }
}
