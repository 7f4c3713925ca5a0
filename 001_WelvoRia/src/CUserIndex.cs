/// <summary>
/// User access levels passed to CUserTerminal.Authenticate.
/// </summary>
public static class CUserIndex
{
    public const int SERVICE_LEVEL = 1;
}
