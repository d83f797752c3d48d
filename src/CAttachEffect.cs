/// <summary>
/// Plain data holder for an attached effect's time, cascade type and id.
/// </summary>
public class CAttachEffect
{
    public float        effectTime;
    public int          cascadeType;
    public int          effectID;
}
