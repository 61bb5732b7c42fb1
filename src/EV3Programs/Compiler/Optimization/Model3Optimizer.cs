/*
 * Walks the step tree from the program's entry sequence into composite lists, scope bodies and
 * fork sequences, and replaces redundant UpdateDisplay steps with Nop.
 */
using System.Collections.Generic;

namespace EV3Programs.Compiler.Optimization
{
	public class Model3Optimizer
	{
		private const int MAX_UPDATE_SKIPS = 100;

		public Model3Optimizer() { }

		public static void Optimize(Model3.Program program)
		{
			DoProgram(program);
		}

		public static void DoProgram(Model3.Program program)
		{
			DoSequence(program.entrySeq);
		}

		public static void DoSequence(Model3.Sequence seq)
		{
			DoStep(seq.body);
		}

		public static void DoStep(Model3.SimpleStep step)
		{
			if (step is Model3.CompositeStep)
            {
				DoStepList((step as Model3.CompositeStep).steps);
			}
			else if (step is Model3.ScopeStep)
			{
				DoStep((step as Model3.ScopeStep).body);

			}
			else if (step is Model3.ForkStep)
			{
				DoSequence((step as Model3.ForkStep).forkee);
            }
		}

		/// <summary>
		/// Scans backward: an UpdateDisplay becomes Nop when only drawing steps lie between it and
		/// a later UpdateDisplay. The removal count is never reset by other steps, so after 100
		/// removals in one list, the next candidate is kept and counting restarts. Steps that are
		/// not drawing steps are recursed into and end the run.
		/// </summary>
		public static void DoStepList(List<Model3.SimpleStep> steps)
		{
			int numUpdateDisplaySteps = 0;
			bool hasNextDrawStep = false;
			for (int i = steps.Count - 1; i >= 0; i--)
            {
				bool hasCurrentDrawStep = false;
				var step = steps[i];
				if (step is Model3.UpdateDisplay)
				{
					if (hasNextDrawStep)
					{
						if (numUpdateDisplaySteps < MAX_UPDATE_SKIPS)
						{
							steps[i] = new Model3.Nop();
							numUpdateDisplaySteps++;
						}
						else
						{
							numUpdateDisplaySteps = 0;
						}
					}
					hasCurrentDrawStep = true;
				}
				else if (step is Model3.ClearDisplay || step is Model3.SelectFont || step is Model3.DrawText || step is Model3.DrawImage || step is Model3.DrawPoint || step is Model3.DrawLine || step is Model3.DrawRectangle || step is Model3.DrawCircle || step is Model3.TraceStep)
				{
					hasCurrentDrawStep = hasNextDrawStep;
				}
				else
				{
					DoStep(step);
				}
				hasNextDrawStep = hasCurrentDrawStep;
			}
		}
	}
}
