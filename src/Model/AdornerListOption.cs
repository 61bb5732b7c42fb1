/*
 * Describes one selectable entry in an adorner list, with a label, icon, description and the value
 * it stands for. An entry built with an AdornerType other than Unknown becomes a drill-down
 * container, and AddDrillDownOption then fills its list of nested entries. MatchesValue tests the
 * entry's own value first and then searches nested entries depth first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;

namespace Model
{
    public class AdornerListOption
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public readonly string Label;
        public readonly string Description;
        public readonly object ReturnValue;
        public readonly string IconPath;
        public readonly bool SelectOnCreate;
        public readonly bool SpecialOption;
        public readonly AdornerType DrillDownAdornerType;

        /// <summary>
        /// Null for plain entries. IsDrillDown depends only on this being set, which the
        /// constructor does only when a drill-down type is given.
        /// </summary>
        public List<AdornerListOption> DrillDownOptions { get; private set; }
        public bool IsDrillDown { get { return DrillDownOptions != null; } }

        public AdornerListOption(
            string label,
            object returnValue = null,
            string iconPath = "",
            AdornerType drillDownAdornerType = AdornerType.Unknown,
            bool selectOnCreate = false,
            bool specialOption = false,
            String description = "")
        {
            this.Label = label;
            this.Description = description;
            // A null returnValue falls back to the label, so new AdornerListOption("Red") matches
            // "Red". If the label is also null, ReturnValue stays null and MatchesValue throws.
            this.ReturnValue = returnValue != null ? returnValue : label;
            this.IconPath = iconPath;
            this.SelectOnCreate = selectOnCreate;
            this.SpecialOption = specialOption;
            this.DrillDownAdornerType = drillDownAdornerType;
            if (drillDownAdornerType != AdornerType.Unknown)
            {
                this.DrillDownOptions = new List<AdornerListOption>();
            }
        }

        public void AddDrillDownOption(AdornerListOption option)
        {
            if (this.IsDrillDown)
            {
                this.DrillDownOptions.Add(option);
            }
            else
            {
                // Nothing is added and no exception is thrown, so the caller sees no failure apart
                // from this log entry.
                logger.Error("Adding drill down option to an AdornerListOption without a DrillDownAdornerType set. THIS SILENTLY FAILS!");
            }
        }

        public bool MatchesValue(object value)
        {
            // Object.Equals on boxed values also compares types, so a ReturnValue of int 1 does
            // not match long 1.
            if (this.ReturnValue.Equals(value))
            {
                return true;
            }

            if (this.IsDrillDown)
            {
                foreach (var option in this.DrillDownOptions)
                {
                    // Recurses into nested lists and stops at the first match, so deeper levels
                    // count as matches too.
                    if (option.MatchesValue(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
