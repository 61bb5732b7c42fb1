/*
 * A list adorner for EnumSetParameter values: every option becomes a multi-select toggle row, and
 * toggling one adds or removes that option's EnumValue in the parameter's set.
 */
using BlockDefs;
using Managers;
using Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class ListAdornerMultiSelect : ListAdorner
    {
        EnumSetParameter ParameterRaw;

        protected override void CreateElements(AdornerTypeDefinition adornerTypeDefinition)
        {
            // Runs from ListAdorner.Initialize, so any adornable that is not an EnumSetParameter
            // aborts initialization here.
            ParameterRaw = IAdornable as EnumSetParameter;
            if (ParameterRaw == null)
            {
                throw new ArgumentException("ListAdornerMultiSelect can only be used with EnumSetParameters.");
            }

            int i = 0;

            foreach (AdornerListOption option in adornerTypeDefinition.ListAdornerOptions)
            {
                // Drill-down and special flags are ignored; every row uses the plain prefab, which
                // must carry a ListAdornerElementMultiSelect.
                GameObject el = UnityEngine.Object.Instantiate(ListAdornerElementPrefab);
                el.transform.SetParent(ContentArea);
                el.transform.localScale = Vector3.one;
                ListAdornerElementMultiSelect listAdornerElement = el.GetComponent<ListAdornerElementMultiSelect>();
                Elements.Add(listAdornerElement);
                listAdornerElement.Initialize(this, option, i, hasIcons, hasIndex);
                if (ParameterRaw.ContainsValue(option.ReturnValue as EnumValue))
                {
                    // The row's listener already exists, so turning the toggle on from off also
                    // passes the value to AddParameterRawValue although the set already contains
                    // it.
                    listAdornerElement.GetComponent<Toggle>().isOn = true;
                }

                // Widened per row, so the list is at least as wide as its widest row.
                LayoutParams.MinWidth = Mathf.Max(LayoutParams.MinWidth, listAdornerElement.MinWidth);

                i++;
            }
        }

        public void AddParameterRawValue(object value)
        {
            ParameterRaw.AddValue(value as EnumValue);
        }

        public void RemoveParameterRawValue(object value)
        {
            ParameterRaw.RemoveValue(value as EnumValue);
        }
    }
}
