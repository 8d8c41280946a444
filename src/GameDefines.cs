public static class GameDefines
{
    // Count columns of the shape sheet and the side count of each shape type, by type index.
    public static string[] SHAPE_HEADERS = { "Triangle", "Square", "Pentagon", "Hexagon", "Octagon" };
    public static int[] SHAPE_SIDES = { 3, 4, 5, 6, 8 };

    // Seconds, indexed by BoosterType.
    public static float[] BOOSTER_DURATIONS = { 30f, 30f, 30f, 30f };
    public static float[] BOOSTER_COOLDOWNS = { 120f, 120f, 120f, 120f };
}
