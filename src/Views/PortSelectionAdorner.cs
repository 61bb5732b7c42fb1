/*
 * Lets the user pick ports with rows of toggle buttons, lettered A to D for outputs and numbered 1
 * to 4 for inputs, with a second row for dual-port adorners. Initialize rebuilds the rows from a
 * prefab, labels each button and switches on the ports already stored in the parameter. When a
 * button is chosen, ProcessButtonSelect stops rows from sharing a port. It then writes every row's
 * choice back into the PortSelection value and refreshes the instruction's port text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using EV3Programs.Representation;
using BlockDefs;
using Model;
using UnityEngine.UI;

namespace Views {
	public class PortSelectionAdorner : BaseAdorner {
		private string[] buttons;
		private static string[] outputButtons = { "A", "B", "C", "D"};
		private static string[] inputButtons = { "1", "2", "3", "4"};
		private Port port;

		public GameObject PortSelectionRowPrefab;

		private List<ToggleGroup> portSelectionRows;

		public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container) {
		    base.Initialize(iAdornable, adornerTypeDefinition, container);
			port = iAdornable as Port;

			buttons = outputButtons;
			if (AdornerType == AdornerType.PortInput || AdornerType == AdornerType.PortDualInput) {
				buttons = inputButtons;
			}

			int rows = 1;
			if (AdornerType == AdornerType.PortDualOutput || AdornerType == AdornerType.PortDualInput) {
				rows = 2;
			}

			// Destroy all children
			foreach(Transform child in transform) {
				Destroy(child.gameObject);
			}

			portSelectionRows = new List<ToggleGroup>();
			// Create rows
			for(var i = 0; i < rows; i++) {
				var portRow = Instantiate(PortSelectionRowPrefab);
				portSelectionRows.Add(portRow.GetComponent<ToggleGroup>());
				portRow.transform.SetParent(transform);
				portRow.transform.localScale = Vector3.one;
			}

			// Pupulate rows
			for(int row = 0; row < rows; row++) {
				var index = 0;
				foreach (Transform child in portSelectionRows[row].transform) {
					// Buttons take their labels in child order, so a row prefab with more than
					// four buttons would run past the label array.
					child.GetComponent<PortSelectionButton>().Initialize(this, buttons[index], row);
					index++;
				}

				var parameterValuePerRow = GetParameterValueForRow(row);
				if (!string.IsNullOrEmpty(parameterValuePerRow)) {
					// Turns the stored port on without notifying, so building the rows does not
					// write the value back.
					ChangeDisplayOnRow(parameterValuePerRow, row, true);
				}

			}
			
			UpdateSize();

		}

		private void UpdateSize() {
			float minHeight = portSelectionRows[0].GetComponent<LayoutElement>().minHeight;
			RectTransform rt = transform as RectTransform;

			// Each row adds the first row's minimum height, so two rows with a 60 minimum give a
			// height of 120.
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, portSelectionRows.Count * minHeight);

			SetLayoutParamsToRectTransform();
		}

		public void ProcessButtonSelect(string buttonValue, int row) {
			// Read before UpdateParameterValue, so this is the port the row held before the click.
			var oldButtonValue = GetParameterValueForRow(row);

			// Modify new row
			for (int i = 0; i < portSelectionRows.Count; i++) {
				if (i == row) {
					continue;
				}
				
				// Old row ajustment only necessary if ChangeDisplayOnRow returns true(If button is on other row)
				if (ChangeDisplayOnRow(buttonValue, i, false)) {
					ChangeDisplayOnRow(oldButtonValue, i, true);
				}
			}
			UpdateParameterValue();
			UpdateUi();
		}

		private void UpdateUi() {
			port.Instruction.View.UpdateActivePortString();
		}

		/// <summary>
		/// Returns true only when a button with that value exists and actually flips. A missing
		/// value, or a button already in the wanted state, gives false.
		/// </summary>
		private bool ChangeDisplayOnRow(string buttonValue, int row, bool newState) {
			foreach (Transform child in portSelectionRows[row].transform) {
				var portSelection = child.GetComponent<PortSelectionButton>();
				if (portSelection.Value == buttonValue) {
					if (portSelection.IsOn == newState) {
						return false;
					}
					portSelection.ChangeStateWithoutUpdate(newState);
					return true;
				}
			}

			return false;
		}

		private string GetParameterValueForRow(int row) {
			var paramValue = ParameterRawValue as PortSelection;

			if (port == null) {
				return null;
			}
			
			// A single input port is returned for any row. For output cardinalities, any row after
			// the first reads OutputPort2. Other cardinalities give null, so no button starts on.
			switch (port.Definition.ParameterType().Cardinality()) {
			case PortParameterCardinality.ONE_INPUT_PORT:
				return RepresentationUtil.InputPortToString(paramValue.InputPort);
			case PortParameterCardinality.ONE_OUTPUT_PORT:
			case PortParameterCardinality.TWO_OUTPUT_PORTS:
				if (row == 0) {
					return RepresentationUtil.OutputPortToString(paramValue.OutputPort1);
				} else {
					return RepresentationUtil.OutputPortToString(paramValue.OutputPort2);
				}
			default:
				return null;
			}
		}

		private string GetSelectedValueOnRow(int row) {
			// A single space stands for a row with nothing selected.
			if (!portSelectionRows[row].AnyTogglesOn()) {
				return " ";
			}

			foreach (var t in portSelectionRows[row].ActiveToggles()) {
				var portSelection = t.GetComponent<PortSelectionButton>();
				return portSelection.Value;
			}

			return " ";
		}

		private void UpdateParameterValue() {
			var paramValue = ParameterRawValue as PortSelection;

			for (int i = 0; i < portSelectionRows.Count; i++) {
				var value = GetSelectedValueOnRow(i);
				if (i == 0) {
					int newValue = 0;
					// Row 0 holds either kind of port. A numeric label maps to the input port
					// named Port plus the number, and a letter maps to OutputPort1. Row 1 always
					// sets OutputPort2.
					if (Int32.TryParse(value, out newValue)) {
						paramValue.InputPort = (InputPort)Enum.Parse(typeof(InputPort), "Port" + value);
					}
					else {
						paramValue.OutputPort1 = (OutputPort)Enum.Parse(typeof(OutputPort), "Port" + value);	
					}
				}
				else {
					paramValue.OutputPort2 = (OutputPort)Enum.Parse(typeof(OutputPort), "Port" + value);
				}
			}
		}
	}
}
