using System.Collections.Generic;

public class MapData
{
    public List<FloorData> data = new List<FloorData>();
}
