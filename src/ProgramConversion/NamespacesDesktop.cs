namespace ProgramConversion
{

public class NamespacesDesktop : Namespaces
{
	public NamespacesDesktop()
	{
	}

	/// <summary>
	/// On the desktop, while loops live in the VirtualInstrument namespace, like every other
	/// element of the block diagram.
	/// </summary>
	public override string WhileLoopNamespace { get { return D_VIRT_NS; } }
	public override string BlockNamespace { get { return D_VIRT_NS; } }
	public override string TerminalNamespace { get { return D_VIRT_NS; } }
	public override string SelectorNamespace { get { return D_VIRT_NS; } }
}

}
