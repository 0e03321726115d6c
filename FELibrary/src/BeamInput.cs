using DataModel;

namespace FELibrary
{
    /// <summary>
    /// Solver records of one beam edge: cross-section and material, each with the placeholder %id%
    /// for the record number that FEInputCreator assigns.
    /// </summary>
    class BeamInput
    {
        public EdgeModel Edge { get; set; }
        public BeamModel Beam { get; set; }
        public string CrossSectString { get; set; }
        public string MaterialString { get; set; }
    }
}
