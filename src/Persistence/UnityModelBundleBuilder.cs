/*
 * Collects a program source into a Program made of a root scope and a view state. SetProgram runs
 * the source through a new UnityModelProgramBuilder, SetViewState records position and scale, and
 * OnEnd combines both. Sound and image data are accepted and dropped.
 */
using Persistence;
using EV3Programs.Representation;
using Model;

namespace Persistence
{
    /// <summary>
    /// Creates a Program, consisting of the root scope and the view state, from a program source. Sounds and images are ignored.
    /// </summary>
    public class UnityModelBundleBuilder :
            BundleBuilder<Program>
    {
        private Scope rootScope;
        private ViewState viewState;

        public UnityModelBundleBuilder() { }

        public void OnBegin() { }

        public Program OnEnd()
        {
            // Any part whose setter was not called before this is still its field's default value.
            return new Program(rootScope, viewState);
        }

        public void SetProgram(ProgramSource programSource)
        {
            // A fresh builder on each call, so nothing is carried over from an earlier program.
            rootScope = programSource.RunThroughBuilder<
                ConnectedScope,
                Scope,
                Sequence,
                Step,
                MotorDur,
                Condition,
                CaseSwitchStep,
                AnalogMeasurementSource,
                DiscreteMeasurementSource,
                Scope>(new UnityModelProgramBuilder());
        }

        public void SetViewState(float x, float y, float scale)
        {
            viewState = new ViewState() { x0 = x, y0 = y, scale = scale };
        }

        public void AddSound(string name, byte[] data)
        {
        }

        public void AddImage(string name, byte[] data)
        {
        }
    }
}
