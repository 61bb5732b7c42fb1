/*
 * Exposes a scope's XmlElement and EV3PProgram, and collects wires and blocks through AddWire and
 * AddBlock; IScopeInhabitant.Build receives one of these.
 */
using System.Xml;
using EV3Programs.Representation;

namespace ProgramConversion
{
    public interface IWiringScope
    {
        XmlElement ScopeElement { get; }
        EV3PProgram Program { get; }

        void AddWire(Wire wire);
        void AddBlock(WiringBlockInfo block);
    }
}
