/*
 * Builds a Model1 program from a program source through the given ModelProgramBuilder, ignoring
 * the view state, sounds and images.
 */
using EV3Programs.Compiler.Model1;
using EV3Programs.Compiler.Subroutines;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Translation
{
	public class ModelBundleBuilder : BundleBuilder<Compiler.Model1.Program>
	{
		readonly ModelProgramBuilder programBuilder;
		Compiler.Model1.Program program;

		public ModelBundleBuilder(ModelProgramBuilder programBuilder)
		{
			this.programBuilder = programBuilder;
		}

		public void OnBegin() { }

		public Compiler.Model1.Program OnEnd()
		{
			// Returns null unless SetProgram ran before this call.
			return program;
		}

		public void SetProgram(ProgramSource programSource)
		{
			program = programSource.RunThroughBuilder<ConnectedScope, Scope, Model1.Sequence, Model1.Step, Model1.MotorDur, Model1.Condition, Model1.MultiwayBranch, Model1.AnalogSource, Model1.DiscreteSource, Model1.Program>(programBuilder);
		}

		public void SetViewState(float x, float y, float scale) { }

		public void AddSound(string name, byte[] data) { }
		public void AddImage(string name, byte[] data) { }
	}
}
