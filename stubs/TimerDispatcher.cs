/*
 * STAND-IN for the platform dispatcher that a MAUI app gets from its platform: plain net10.0 has
 * none, so Application.Current.Dispatcher would be null. Register it with
 * DispatcherProvider.SetCurrent(new TimerDispatcherProvider()) before creating the Application.
 * Work is run on the thread pool; timers run on a System.Threading.Timer.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;

namespace XamarinDatalayerPCL.Stubs
{
  public class TimerDispatcherProvider : IDispatcherProvider
  {
    private readonly TimerDispatcher dispatcher = new TimerDispatcher();

    public IDispatcher GetForCurrentThread() => dispatcher;
  }

  public class TimerDispatcher : IDispatcher
  {
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
      ThreadPool.QueueUserWorkItem(_ => action());
      return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
      Task.Delay(delay).ContinueWith(_ => action());
      return true;
    }

    public IDispatcherTimer CreateTimer() => new DispatcherTimer();
  }

  public class DispatcherTimer : IDispatcherTimer
  {
    private readonly Timer timer;

    public DispatcherTimer()
    {
      timer = new Timer(_ => OnTick());
    }

    public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(1);
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }

    public event EventHandler Tick;

    /// <summary>
    /// Starts ticking every Interval; calling it on a running timer keeps the same interval.
    /// </summary>
    public void Start()
    {
      if (IsRunning)
      {
        return;
      }
      IsRunning = true;
      timer.Change(Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
      IsRunning = false;
      timer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    private void OnTick()
    {
      if (!IsRunning)
      {
        return;
      }
      if (!IsRepeating)
      {
        IsRunning = false;
      }
      Tick?.Invoke(this, EventArgs.Empty);
    }
  }
}
