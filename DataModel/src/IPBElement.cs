namespace DataModel
{
    /// <summary>
    /// Marks the edges of the plate as geometry elements.
    /// </summary>
    public interface IPBElement
    {
    }
}
