/// <summary>
/// Event carrying a chat message's channel number, text content and name.
/// </summary>
public class ChatEvent : EventBase
{
    public int channel;
    public string content;
    public string name;

    public ChatEvent()
    {

    }
}
