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
}

}
