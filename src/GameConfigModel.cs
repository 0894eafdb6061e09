/// <summary>
/// Config record: GameManager compares configVersion with advertised versions and downloads store
/// data from levelDataURL.
/// </summary>
public class GameConfigModel
{
    public int configVersion;
    public string levelDataURL = "https://firebasestorage.googleapis.com/v0/b/YOUR_STORAGE_BUCKET/o/leveldata.csv?alt=media&token=YOUR_STORAGE_TOKEN";

    public int adsTime = 80;
}
