/// <summary>
/// Holds the application-wide prefix string.
/// </summary>
class Const
{
    public static string AppPrefix = "tortaren";
}
