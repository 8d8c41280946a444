public enum BoosterType
{
    Tapx10,
    Damagex2,
    Goldx2,
    Speedx2,
    Count
}
