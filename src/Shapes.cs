public enum Shapes
{
    Square
}
