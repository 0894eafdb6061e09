/// <summary>
/// One row of the level catalogue CSV; dataURL comes from its mapURL column.
/// </summary>
public class LevelDataModel
{
    public int ID;
    public string name;
    public string songURL;
    public string dataURL;
    public float bpm;
    public float dpb;
    public float multiplier;
    public float volume;
    public string author;
    public int fileVersion;
    public int isBuiltin;
    public int special;
}
