/*
 * Empty subclass of ModelBase from which Last and Lastfall derive.
 */
using Util.PropertyChanged;

namespace DataModel
{
    public class Model : ModelBase
    {
    }
}
