using EV3Programs.Representation;
using System.Xml;

namespace ProgramConversion
{
    /// <summary>
    /// A Scope has an entry sequence and an exit sequence, along
    /// with space between where 'inhabitants' are placed.
    /// </summary>
	public interface IScopeInhabitant
	{
        /// <summary>
        /// Build the directly-managed '**Xml*' for this inhabitant, directed
        /// by an EV3PProgram, and a wiring scope for this inhabitant's
        /// scope.  The wiring scope should be queried for the blocks
        /// and wires involved at its level.
        /// </summary>
		void Build(XmlElement scopeElement, EV3PProgram program, IWiringScope wiringScope, float deltax, float deltay);
	}
}
