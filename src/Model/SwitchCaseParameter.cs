/*
 * Backs one case tab of a switch instruction as an adornable list parameter. The constructor
 * resolves the allowed enum values, picks the initial value by index and builds the list-adorner
 * definition from GetOptions. In bool mode GetOptions produces a single delete entry. Otherwise it
 * produces one entry per allowed enum value, then a default-case entry, then a delete entry when
 * more than two cases exist. Setting RawValue pushes the new value to the attached view, so the
 * view receives updates from construction onward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Managers;
using Model;

using BlockDefs;

using Messaging;




using ThreadState = System.Diagnostics.ThreadState;
using Stopwatch = System.Diagnostics.Stopwatch;



using MonoBehaviour = UnityEngine.MonoBehaviour;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Serializable = UnityEngine.SerializeField;

using Rect = UnityEngine.Rect;
using Mask = UnityEngine.UI.Mask;
using RectMask2D = UnityEngine.UI.RectMask2D;
using Image = UnityEngine.UI.Image;
using Input = UnityEngine.Input;
using KeyCode = UnityEngine.KeyCode;

namespace Model
{
    // The adornable parameter of a switch case, offering its values and case actions as list options
    public class SwitchCaseParameter : IAdornable
    {
        /// <summary>
        /// Backing store for RawValue; it stays null when the constructor's index falls outside
        /// AllowedValues.
        /// </summary>
        private object rawValue;
        

        /// <summary>
        /// value is an index into AllowedValues, and -1 or any index past the end leaves RawValue
        /// and DefaultRawValue null. caseCount is forwarded to GetOptions, where it decides whether
        /// a delete option is offered.
        /// </summary>
        public SwitchCaseParameter(BlockDefs.IParameterDefinition definition, BlockDefs.EnumParameterType enumParameterType, Instruction instruction, int value, int caseCount, Views.SwitchCaseView view)
        {
            Definition = definition;
            Instruction = instruction;
            EnumParameterType = enumParameterType;
            // View is assigned before RawValue, so the setter can already forward the initial
            // value to it.
            View = view;
            AllowedValues = EnumParameterType.AllowedValues();
            AdornerType = AdornerType.List;
            // Example: with three allowed values, index 2 selects the third value, while index 3
            // or -1 skips the assignment.
            if (value > -1 && value < AllowedValues.Length)
            {
                RawValue = DefaultRawValue = AllowedValues[value];
            }
            // The option list is captured when the definition is built, so this must run again to
            // reflect a changed case count or default tab.
            UpdateAdornerTypeDefinition(caseCount, view);
        }

        #region interface IAdornable
        public AdornerType AdornerType
        {
            get;
            set;
        }

        public Views.SwitchCaseView View
        {
            get;
            set;
        }

        public BlockDefs.IParameterDefinition Definition
        {
            get;
            set;
        }

        public Instruction Instruction
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting the value also notifies the view; a value that is not an EnumValue reaches the
        /// view as null through the as-cast.
        /// </summary>
        public object RawValue
        {
            get
            {
                return this.rawValue;
            }
            set
            {
                this.rawValue = value;
                if (this.View != null) 
                    this.View.UpdateValue(value as BlockDefs.EnumValue);
   
            }
        }

        public object DefaultRawValue
        {
            get; protected set;
        }

        /// <summary>
        /// A list adorner has no numeric range, so the bounds span the full float range.
        /// </summary>
        public float MinValue { get { return float.MinValue; } }
        public float MaxValue { get { return float.MaxValue; } }

        public BlockDefs.EnumValue[] AllowedValues
        {
            get; private set;
        }

        public AdornerTypeDefinition AdornerTypeDefinition
        {
            get; private set;
        }

        

        #endregion interface IAdornable

        private BlockDefs.EnumParameterType EnumParameterType { get; set; }

        /// <summary>
        /// Replaces the whole definition instead of editing it, so anything still holding the
        /// previous AdornerTypeDefinition keeps the old option list.
        /// </summary>
        public void UpdateAdornerTypeDefinition(int caseCount, Views.SwitchCaseView view)
        {
            AdornerTypeDefinition = new AdornerTypeDefinition(AdornerType, 
                spawnDirection: AdornerSpawnDirection.Down, minValue: float.MinValue, maxValue: float.MaxValue, 
                listAdornerOptions: GetOptions(caseCount, view));
        }

        public List<AdornerListOption> GetOptions(int caseCount, Views.SwitchCaseView view)
        {
            List <AdornerListOption> Result = new List<AdornerListOption>();
            // In bool mode only the delete option is produced, and the value, default and
            // case-count checks below are skipped.
            if (view.SwitchInstructionBlockView.IsInModeBool())
            {
                Result.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.SwitchPopupDelete"), () =>
                {
                    view.SwitchInstructionBlockView.RemoveCaseView(view);
                }, "Icon_Popup_Delete", AdornerType.Unknown, false, true));
                return Result;
            }
            // Each enum value becomes a selectable option carrying the value itself. The option
            // equal to RawValue is marked, and because RawValue is typed object the == compares
            // references.
            foreach (BlockDefs.EnumValue EnumValue in this.EnumParameterType.AllowedValues())
            {
                Result.Add(new AdornerListOption(this.EnumParameterType.DisplayName(EnumValue, BuildConfigurationManager.Instance.LocalizationHelper), 
                    EnumValue, this.EnumParameterType.IconName(EnumValue.imageSuffix), AdornerType.Unknown, EnumValue == RawValue));
            }
            // The default tab gets a marker option with a null action, while other tabs get an
            // action that makes them the default.
            if (view.IsDefaultTab)
            {
                Result.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.SwitchPopupDefaultCase"), 
                    null, "Icon_Popup_Favorite", AdornerType.Unknown, false, true));
            }
            else
            {
                Result.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.SwitchPopupMakeDefault"), () =>
                {
                    view.SwitchInstructionBlockView.SetCaseAsDefault(view.SwitchTab);
                    // Refreshes an open list adorner from the current AdornerTypeDefinition; the
                    // cast expects the current adorner to be a ListAdorner.
                    if (view.adornerContainerView != null)
                        (view.adornerContainerView.CurrentAdorner as Views.ListAdorner).UpdateElements(this.AdornerTypeDefinition);
                }, "Icon_Popup_Favorite_Empty", AdornerType.Unknown, false, true));
            }
            // Deleting is offered only above two cases, so this menu cannot take a switch below
            // two: caseCount 3 shows delete, and 2 hides it.
            if (caseCount > 2)
            {
                Result.Add(new AdornerListOption(BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("TabletStrings.SwitchPopupDelete"), () =>
                {
                    view.SwitchInstructionBlockView.RemoveCaseView(view);
                }, "Icon_Popup_Delete", AdornerType.Unknown, false, true));
            }
            return Result;
        }
    }
}
