/// <summary>
/// Map tile codes the level stores as ints; none uses zero.
/// </summary>
public class Tile
{
    public enum TileType
    {
        empty = 1,
        SoftGlass = 10,
        HardGlass = 11,
        ChainedGlass = 12
    }
}
