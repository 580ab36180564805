/// <summary>
/// What this run of the game has counted so far.
/// </summary>
public class SessionManager
{
    public static SessionManager current = new SessionManager();

    public int GamePlays;
    public int LastLevelFails;
}
