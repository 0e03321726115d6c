namespace Pollux.Util.PropertyChanged
{
    /// <summary>
    /// Inside namespace Pollux, "Util.PropertyChanged.ModelBase" names this class; it is the
    /// library's ModelBase.
    /// </summary>
    public class ModelBase : global::Util.PropertyChanged.ModelBase
    {
    }
}
