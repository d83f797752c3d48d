/// <summary>
/// Base event holding a name and an optional value; the default name is the runtime type's full
/// name.
/// </summary>
public class EventBase
{
    public object eventValue;
    public string eventName;

    public EventBase()
    {
        eventName = GetType().FullName;
    }

    public EventBase(string eventName, object ev)
    {
        this.eventValue = ev;
        this.eventName = eventName;
    }
}
