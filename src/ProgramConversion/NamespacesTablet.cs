namespace ProgramConversion
{

public class NamespacesTablet : Namespaces
{
	public NamespacesTablet()
	{
	}

	/// <summary>
	/// On the tablet, while loops live in the X3 namespace.
	/// </summary>
	public override string WhileLoopNamespace { get { return X3_NS; } }

	/// <summary>
	/// Blocks, switch structures, their nodes and configurable terminals live in the X3 namespace,
	/// sequence terminals in the PlatformFramework one and case selectors in the LabVIEW one.
	/// </summary>
	public override string BlockNamespace { get { return X3_NS; } }
	public override string TerminalNamespace { get { return PF_NS; } }
	public override string SelectorNamespace { get { return LV_NS; } }
}

}
