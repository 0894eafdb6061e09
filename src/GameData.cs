public class GameData
{
    public int activeSong;
}
