namespace DataModel
{
    /// <summary>
    /// Marks the geometry elements of the plate (nodes, edges).
    /// </summary>
    public interface IPBElement
    {
    }
}
