/// <summary>
/// Advertised config and store versions that GameManager compares with cached data before
/// refreshing.
/// </summary>
public class GameVersionModel
{
    public int config;
    public int store;
}
