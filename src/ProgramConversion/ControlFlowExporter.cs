/*
 * Base for exporting loops and switches into the XML of an EV3P program. Concrete exporters supply
 * the loop, if-then and multiway switch steps, along with the input and output connectors. Shared
 * code here creates condition terminals, the sequence nodes at a scope's entry and exit, and the
 * selector element. Branch steps collect their cases as string patterns paired with connected
 * scopes. BuildCaseTabs later writes one tab per case in the order the cases were added, and marks
 * the default and selected tabs on the case element.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using Persistence;
using EV3Programs.Representation;
using Model;

namespace ProgramConversion
{
    public abstract class ControlFlowExporter
    {
        protected readonly TerminalExporter terminalExporter;
        protected readonly StepExporter stepExporter;
        /// <summary>
        /// Also read by each CommonBranchStep through the exporter passed to its constructor.
        /// </summary>
        protected readonly Namespaces NS;

        public ControlFlowExporter(TerminalExporter terminalExporter, StepExporter stepExporter, Namespaces NS)
        {
            this.terminalExporter = terminalExporter;
            this.stepExporter = stepExporter;
            this.NS = NS;
        }

        public abstract ExporterInternalStep ExportLoop(Condition until_cond, StretchableDimensions dims, EV3PConnectedScope bodyScope);

        public abstract ExporterInternalStep ExportIfThenSwitch(Condition cond, EV3PConnectedScope thenScope, EV3PConnectedScope elseScope, BranchCase<EV3PConnectedScope>[] extra_cases, int selected_case, StretchableDimensions dims);

        public abstract ExporterInternalStep ExportMultiwaySwitch(DiscreteMeasurementSource src, out EV3PMultiwayBranch branch, StretchableDimensions dims);

        /// <summary>
        /// The cases are True, then False, then any extra cases, which BuildCaseTabs numbers 1, 2,
        /// 3 and so on.
        /// </summary>
        internal abstract class EV3PIfThenBranchStep : CommonBranchStep
        {

            private readonly Condition cond;

            /// <summary>
            /// The base gets 1 as default_case, so the True tab is always the default;
            /// selected_case counts from 1, so 2 selects False.
            /// </summary>
            public EV3PIfThenBranchStep(Condition cond, EV3PConnectedScope thenScope, EV3PConnectedScope elseScope, BranchCase<EV3PConnectedScope>[] extra_cases, int selected_case, StretchableDimensions dims, TerminalExporter terminalExporter, StepExporter stepExporter, ControlFlowExporter controlFlowExporter) : base(1, selected_case, dims, terminalExporter, stepExporter, controlFlowExporter)
            {
                this.cond = cond;
                AddCase("True", thenScope);
                AddCase("False", elseScope);

                // A null array means there are only the True and False cases; each extra case's
                // pattern is the string form of when_value, so 3 becomes "3".
                if (extra_cases != null)
                {
                    foreach (BranchCase<EV3PConnectedScope> edge in extra_cases)
                        AddCase("" + edge.when_value, edge.body);
                }
            }

            public abstract override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 23);

            public override Step StepForModeAndParameters()
            {
                // Holds only the condition and dimensions, with no scopes and a selected case of
                // -1; that is enough to look up the block mode definition.
                return new IfThenSwitchStep(cond, null, null, null, -1, dims);
            }
        }

        /// <summary>
        /// Built step by step: the constructor adds no cases, AddCase appends them, and CloseBranch
        /// sets the default and selected numbers.
        /// </summary>
        internal abstract class EV3PMultiwayBranchStep : CommonBranchStep, EV3PMultiwayBranch
        {

            protected readonly DiscreteMeasurementSource selector;

            /// <summary>
            /// Default and selected start at -1, which matches no case number, so until CloseBranch
            /// runs, BuildCaseTabs finds no default or selected tab.
            /// </summary>
            public EV3PMultiwayBranchStep(DiscreteMeasurementSource selector, StretchableDimensions dims, TerminalExporter terminalExporter, StepExporter stepExporter, ControlFlowExporter controlFlowExporter, int xOffset = 23) : base(-1, -1, dims, terminalExporter, stepExporter, controlFlowExporter)
            {
                this.selector = selector;
            }

            public void AddCase(BranchCase<EV3PConnectedScope> caseToAdd)
            {
                AddCase("" + caseToAdd.when_value, caseToAdd.body);
            }

            public void CloseBranch(int default_case, int selected_case)
            {
                SetDefaultAndSelectedCase(default_case, selected_case);
            }

            public override string SelectorDatatype()
            {
                // Multiway selectors are integer-typed; the base class returns null.
                return "Int32";
            }

            public override Step StepForModeAndParameters()
            {
                return new CaseSwitchStep(selector, dims);
            }

            public abstract override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 23);
        }

        internal abstract class CommonBranchStep : ExporterInternalStep
        {

            protected int selected_case;
            /// <summary>
            /// Case numbers here count from 1 and are compared with the counter in BuildCaseTabs.
            /// </summary>
            protected int default_case;

            public readonly StretchableDimensions dims;

            protected readonly TerminalExporter terminalExporter;
            protected readonly StepExporter stepExporter;
            protected readonly ControlFlowExporter controlFlowExporter;
            protected readonly Namespaces NS;

            private class StringBranchCase
            {
                public readonly string Pattern;
                public readonly EV3PConnectedScope Scope;

                public StringBranchCase(string pattern, EV3PConnectedScope scope)
                {
                    Pattern = pattern;
                    Scope = scope;
                }
            }

            /// <summary>
            /// The order of this list sets each case's number.
            /// </summary>
            private List<StringBranchCase> cases = new List<StringBranchCase>();

            public CommonBranchStep(int default_case, int selected_case, StretchableDimensions dims, TerminalExporter terminalExporter, StepExporter stepExporter, ControlFlowExporter controlFlowExporter)
            {
                this.selected_case = selected_case;
                this.default_case = default_case;
                this.dims = dims;
                this.stepExporter = stepExporter;
                this.terminalExporter = terminalExporter;
                this.controlFlowExporter = controlFlowExporter;
                // The namespaces come from the owning exporter, so controlFlowExporter is
                // dereferenced during construction.
                this.NS = controlFlowExporter.NS;
            }

            public override abstract XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 0);

            public abstract Step StepForModeAndParameters();

            protected void SetDefaultAndSelectedCase(int default_case, int selected_case)
            {
                this.default_case = default_case;
                this.selected_case = selected_case;
            }

            protected void AddCase(string pattern, EV3PConnectedScope scope)
            {
                cases.Add(new StringBranchCase(pattern, scope));
            }

            public virtual string SelectorDatatype()
            {
                return null;
            }

            /// <summary>
            /// Adds a selector child docked at the bottom of parent; for example, ypos 40 gives
            /// Bounds "5 40 15 13". The connector returned links the parent's ID with the new
            /// element's ID.
            /// </summary>
            public SubConnector CreateSelector(XmlElement parent, string parentID, EV3PProgram program, float ypos)
            {
                XmlElement el = program.CreateElement("CaseStructure.Selector", NS.SelectorNamespace);
                string elID = program.AssignID(el);

                el.SetAttribute("Bounds", "5 " + f2s(ypos) + " 15 13");
                el.SetAttribute("Docking", "Bottom");
                parent.AppendChild(el);

                return new SubConnector(parentID, elID, el, null);

            }

            protected abstract string BuildCaseTab(EV3PConnectedScope scope, string pattern, XmlElement parent, Connector selectorConn, IWiringScope wiringScope, float x_offset, float y_offset, float width, float height);

            public void BuildCaseTabs(XmlElement caseElement, Connector selectorConn, IWiringScope wiringScope, float x_offset, float y_offset, float width, float height)
            {
                int switchCaseId = 0;
                string defaultIdString = null, selectedIdString = null;
                foreach (StringBranchCase edge in cases)
                {
                    // Incremented before use, so the first case is number 1.
                    ++switchCaseId;
                    string caseIDString = BuildCaseTab(edge.Scope, edge.Pattern, caseElement, selectorConn, wiringScope, x_offset, y_offset, width, height);
                    // If no case has the stored number, the selected or default ID stays null when
                    // written below.
                    if (switchCaseId == selected_case)
                        selectedIdString = caseIDString;

                    if (switchCaseId == default_case)
                        defaultIdString = caseIDString;

                }

                // The attributes refer to the IDs returned by BuildCaseTab for each case.
                caseElement.SetAttribute("Default", defaultIdString);
                caseElement.SetAttribute("Selected", selectedIdString);
            }
        }

        /// <summary>
        /// Adds an interrupt terminal, then finds the result output of the step's block mode, then
        /// adds the sequence in and out terminals.
        /// </summary>
        protected void CreateConditionTerminals(XmlElement condElement, Step stepForModeAndParameters, out string resultParamID, out string resultParamDataType)
        {

            terminalExporter.CreateX3InterruptTerminal(condElement);

            string resultParamIDNew = null;
            string resultParamDataTypeNew = null;

            // When several output parameters have a type, the last one wins.
            foreach (BlockDefs.IParameterDefinition def in stepForModeAndParameters.GetBlockModeDefinition().OutputParameters())
            {
                BlockDefs.ParameterType paramType = def.ParameterType();
                if (paramType == null)
                    continue;

                resultParamIDNew = def.XmlID();
                resultParamDataTypeNew = paramType.VITypeName();
            }
            // If-then switches need a Boolean result, so a mode whose last typed output is not
            // Boolean, or that has none, is forced to the "Result"/"Boolean" pair; multiway steps
            // keep what was found, which may be null.
            if (stepForModeAndParameters is IfThenSwitchStep && !"Boolean".Equals(resultParamDataTypeNew))
            {
                resultParamIDNew = "Result";
                resultParamDataTypeNew = "Boolean";
            }
            resultParamDataType = resultParamDataTypeNew;
            resultParamID = resultParamIDNew;

            // The sequence terminals sit at "0 91" and "40 91" inside the condition element.
            terminalExporter.CreateSequenceInTerminal(condElement, "0 91", "SequenceIn", 0);
            terminalExporter.CreateSequenceOutTerminal(condElement, "40 91", "SequenceOut", 0);

        }

        public abstract Connector CreateInputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0);

        public abstract Connector CreateOutputConnector(EV3PProgram program, XmlElement parentNode, string parentID, float y0, float w);

        protected virtual Connector CreateScopeEntryConnector(EV3PProgram program, XmlElement parentNode, float h, out WiringBlockInfo blockInfo)
        {
            XmlElement el = ExporterUtil.AddChild(parentNode, "SequenceNode", NS.BlockNamespace);
            string elID = program.AssignID(el);

            terminalExporter.CreateSequenceOutTerminal(el, "6 8.5", "Output", 0);

            blockInfo = ExporterUtil.SetBoundsRaw(el, 13f, h, 6f, 17f, 8.5f);

            // The connector names the node's Output terminal, which is where the scope's flow
            // starts.
            return new SimpleConnector(elID, "Output");
        }

        protected virtual Connector CreateScopeExitConnector(EV3PProgram program, XmlElement parentNode, float w, float h, out WiringBlockInfo blockInfo)
        {
            XmlElement el = ExporterUtil.AddChild(parentNode, "SequenceNode", NS.BlockNamespace);
            string elID = program.AssignID(el);

            terminalExporter.CreateSequenceInTerminal(el, "0 8.5", "Input", 0);

            // The exit node is placed from the scope width, w - 18; for example, a width of 200
            // gives 182.
            blockInfo = ExporterUtil.SetBoundsRaw(el, w - 18f, h, 6f, 17f, 8.5f);

            return new SimpleConnector(elID, "Input");
        }

        protected static string f2s(float v)
        {
            // The invariant culture keeps a '.' decimal separator in XML attributes whatever the
            // locale, so 12.5 stays "12.5".
            return System.Convert.ToString(v, System.Globalization.NumberFormatInfo.InvariantInfo);
        }
    }

}
