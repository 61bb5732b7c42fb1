/*
 * Main modus for the programming canvas: it owns the edit modus state, which starts in
 * IdleEditModus, and asks ModiTransitions whether the current edit modus allows a given next one.
 */
using Managers;
using TMPro;
using UI;
using UnityEngine;


namespace Modi
{
	/// <summary>
	/// Main ProgrammingCanvas modus
	/// </summary>
	public class ProgrammingCanvasModus : MainModus
	{
		public readonly ExclusiveState<EditModus> EditModus = new ExclusiveState<EditModus>(new IdleEditModus());
		public bool FirstBlockPlaced;

		public ProgrammingCanvasModus(string programName) {
			ProgramName = programName;
		}

		public string ProgramName { get; private set; }

		public bool CanLeave() {
			// The canvas can be left only when the current edit modus is interruptable.
			return EditModus.Modus.IsInterruptable();
		}

		public bool CanTransitionTo(Modus modus) {
			return ModiTransitions.CanTransitionToModus(EditModus.Modus, modus);
		}
		
		public bool IsIdle {
			get { return EditModus.Modus is IdleEditModus; }
		}

		public bool CanTransitionTo(System.Type modusType) {
			return ModiTransitions.CanTransitionToModus(EditModus.Modus.GetType(), modusType);
		}


		public override void OnEnter()
		{
			Input.multiTouchEnabled = true;
			
			// Looks the label up by object name each time the modus is entered.
			TextMeshProUGUI programNameTextMeshProUGUI = GameObject.Find("ProgramName").GetComponent<TextMeshProUGUI>();
			programNameTextMeshProUGUI.text = ProgramName;
		}


		public override void OnLeave()
		{
			AppManager.Instance.SelectionManager.RemoveAll();
			AppManager.Instance.GUIManager.HideOverlay();

			// Selection and overlay are cleared before the edit state is shut down.
			EditModus.Shutdown();
		}


		public override void OnPush()
		{
			AppManager.Instance.GUIManager.HardwarePageView.Initialize();
		}
	}
}
