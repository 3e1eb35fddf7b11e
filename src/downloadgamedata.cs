/// <summary>
/// Named by cityController's "using static downloadgamedata;"; none of its members is used.
/// </summary>
public static class downloadgamedata
{
}
