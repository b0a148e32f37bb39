/// <summary>
/// Settings read before the terrain is built.
/// </summary>
public class PreloadSettings
{
    // Nav cells along one side of a chunk.
    public static int navDensity = 8;
}
