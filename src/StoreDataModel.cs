using System.Collections.Generic;

/// <summary>
/// The level catalogue. levels is null until a catalogue is loaded.
/// </summary>
public class StoreDataModel
{
    public int version;
    public List<LevelDataModel> levels;
}
