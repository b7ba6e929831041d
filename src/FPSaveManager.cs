/// <summary>
/// Settings and progress kept between stages.
/// </summary>
public static class FPSaveManager
{
    public static float volumeSfx = 1;

    /// <summary>Counts one crystal for that player.</summary>
    public static void AddCrystal(FPPlayer player)
    {
        player.crystals++;
    }
}
