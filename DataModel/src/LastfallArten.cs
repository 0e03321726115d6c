namespace DataModel
{
    /// <summary>
    /// Type of a load case; Ständige_Last is the default, only it can carry self weight.
    /// </summary>
    public enum LastfallArten
    {
        Ständige_Last = 0,
        Schneelast,
        Temperatureinwirkung,
        Sonstige
    }
}
