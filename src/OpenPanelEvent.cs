/// <summary>
/// Event asking for a panel at the given path, with a cache flag and parameter.
/// </summary>
public class OpenPanelEvent : EventBase
{
	public string path;
	public bool isCache;
	public object param;
	public OpenPanelEvent()
	{
		
	}
}
