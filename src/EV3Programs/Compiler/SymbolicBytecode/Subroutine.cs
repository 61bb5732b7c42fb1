using System.Text;
using System.Collections.Generic;

namespace EV3Programs.Compiler.SymbolicBytecode
{
	/// <summary>
	/// Each <see cref="Subroutine"/> represents one independent tasks (fork) that may be run in a
	/// program, be it concurrently or non-concurrently. It contains a list containing all of its
	/// <see cref="Instruction"/>s, which is processed from top to bottom.
	/// </summary>
	public class Subroutine
	{
		public readonly string name;
		public readonly SubroutineDefinitionObject definition;
		readonly Dictionary<ThreadID, SubroutineAliasObject> instances;

		public Subroutine(string name, SubroutineDefinitionObject definition)
		{
			this.name = name;
			this.definition = definition;
			instances = new Dictionary<ThreadID, SubroutineAliasObject> ();
		}

		public ICollection<SubroutineAliasObject> Instances()
		{
			return instances.Values;
		}

		/// <summary>
		/// Lazily creates one alias per thread on first request, so repeated calls with the same id
		/// return the same object.
		/// </summary>
		public SubroutineAliasObject InstanceForThread(ThreadID id)
		{
			SubroutineAliasObject instance;
			if (!instances.TryGetValue (id, out instance)) {
				instance = new SubroutineAliasObject (definition);
				instances.Add (id, instance);
			}

			return instance;
		}

		/// <summary>
		/// Lists one line per thread instance, each showing the alias and the definition it refers
		/// to.
		/// </summary>
		public string ToString(string indent)
		{
			StringBuilder sb = new StringBuilder ("subroutine \"" + name + "\"" + "{\n");
			sb.Append (definition.ToString (indent));
			foreach (ThreadID tid in instances.Keys) {
				sb.Append (indent);
				sb.Append ("- an instance for thread tid" + tid.GetHashCode() + ": " + instances[tid] + " / " + instances[tid].aliasOf);
				sb.Append ("\n");
			}
			sb.Append ("}\n");
			return sb.ToString ();
		}
	}
}
