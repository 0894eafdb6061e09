/// <summary>
/// One floor of a map. Fields, not properties, since ParseMapData writes them through out.
/// </summary>
public class FloorData
{
    public int index;
    public Shapes shape;
    public int side;
    public int angle;
    public Effects effect;
    public float speed;
}
