/// <summary>
/// One queued step from cell fx,fy to dx,dy, with move flags.
/// </summary>
public class CMoveInfo {
	public int fx, fy;
	public int dx, dy;

	public float angle;
	public bool portal;
	public bool usermove;
	public float totaltime;
	public int seq;
}
