public enum Effects
{
    None
}
