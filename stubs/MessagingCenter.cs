/*
 * STAND-IN for MAUI's MessagingCenter, which Microsoft.Maui.Controls 10.0.100 no longer makes
 * public. It delivers a message to every subscriber registered for that sender type and message
 * name (and, if given, that source), on the sending thread.
 */
namespace Microsoft.Maui.Controls
{
  public static class MessagingCenter
  {
    private sealed class Abo
    {
      public object Subscriber;
      public string Message;
      public Type SenderType;
      public object Source;
      public Action<object> Callback;
    }

    private static readonly List<Abo> abos = new List<Abo>();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
    {
      lock (abos)
      {
        abos.Add(new Abo { Subscriber = subscriber, Message = message, SenderType = typeof(TSender), Source = source, Callback = s => callback((TSender)s) });
      }
    }

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
    {
      lock (abos)
      {
        abos.RemoveAll(a => a.Subscriber == subscriber && a.Message == message && a.SenderType == typeof(TSender));
      }
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
      List<Abo> empfaenger;
      lock (abos)
      {
        empfaenger = abos.Where(a => a.Message == message && a.SenderType.IsInstanceOfType(sender) && (a.Source == null || a.Source == sender)).ToList();
      }
      foreach (Abo a in empfaenger)
      {
        a.Callback(sender);
      }
    }
  }
}
