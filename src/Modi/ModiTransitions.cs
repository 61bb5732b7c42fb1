/*
 * Holds two fixed lookup tables that decide which edit modus may follow the current one, and
 * answers queries against them. InitPossibleTransitions fills both tables once, and every Can
 * method needs it called first because the tables are null until then. A replacement swaps the
 * current modus for the new one, while a push stacks the new one as a child on top of it;
 * CanTransitionToModus accepts either. Keys and members are matched by exact runtime type, so a
 * subclass of a listed modus finds no entry and is refused.
 */
using System;
using System.Collections.Generic;


namespace Modi
{
	public static class ModiTransitions
	{
		/// <summary>
		/// Maps a modus type to the types that may be pushed on top of it; only HardwarePageModus
		/// and WireModus get a non-empty set.
		/// </summary>
		static Dictionary<Type, HashSet<Type>> acceptedModiAsChildren;
		/// <summary>
		/// Maps a modus type to the types that may take its place; a type with no key here can
		/// never be replaced.
		/// </summary>
		static Dictionary<Type, HashSet<Type>> acceptedModiAsReplacement;
		/// <summary>
		/// All 18 edit modus types in one shared set, used as the replacement set of IdleEditModus,
		/// PaletteSelectionEditModus, UndoRedoModus and SimplePopupModus; the one instance backs
		/// all four entries, so changing it changes each of them.
		/// </summary>
		static HashSet<Type> ALL_EDIT_MODI = new HashSet<Type> {
			typeof (DragBlockModus),
			typeof (DragCreateWireModus),
			typeof (DragNoCoordinatesYetEditModus),
			typeof (HardwarePageModus),
			typeof (HardwarePageAnimationModus),
			typeof (IdleEditModus),
			typeof (OverlayModus),
			typeof (PaletteSelectionEditModus),
			typeof (PanEditModus),
			typeof (ParameterEditModus),
			typeof (ResizeStretchableModus),
			typeof (ScaleEditModus),
			typeof (UndoRedoModus),
			typeof (WireModus),
			typeof (CopyPasteModus),
			typeof (SelectModi),
			typeof (SimplePopupModus),
			typeof (TextEditModus)
		};
		static HashSet<Type> NO_MODI = new HashSet<Type> {};
		/// <summary>
		/// Shared by DragBlockModus, OverlayModus, WireModus and TextEditModus, which may only be
		/// replaced by IdleEditModus.
		/// </summary>
		static HashSet<Type> IDLE_MODUS = new HashSet<Type> { typeof (IdleEditModus) };
		
		public static void InitPossibleTransitions()
		{
			// The children table doubles as the initialised flag, so repeated calls return at once
			// and leave both tables as they are.
			if (acceptedModiAsChildren != null) {
				return;
			}

			acceptedModiAsChildren = new Dictionary<Type, HashSet<Type>>();
			acceptedModiAsReplacement = new Dictionary<Type, HashSet<Type>>();

			acceptedModiAsChildren[typeof(DragBlockModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(DragCreateWireModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(DragNoCoordinatesYetEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(HardwarePageAnimationModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(HardwarePageModus)] = new HashSet<Type> {
				typeof (ParameterEditModus),
				typeof (OverlayModus)
			};
			acceptedModiAsChildren[typeof(IdleEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(OverlayModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(PaletteSelectionEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(PanEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(ParameterEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(ResizeStretchableModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(ScaleEditModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(UndoRedoModus)] = NO_MODI;
			// Dragging, panning and scaling are stacked on WireModus rather than replacing it, so
			// the wire modus stays underneath them.
			acceptedModiAsChildren[typeof(WireModus)] = new HashSet<Type> {
				typeof (DragNoCoordinatesYetEditModus),
				typeof (DragCreateWireModus),
				typeof (PanEditModus),
				typeof (ScaleEditModus)
			};
			acceptedModiAsChildren[typeof(CopyPasteModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(SelectModi)] = NO_MODI;
			acceptedModiAsChildren[typeof(SimplePopupModus)] = NO_MODI;
			acceptedModiAsChildren[typeof(TextEditModus)] = NO_MODI;

			// Short gestures mostly return to IdleEditModus or switch to a neighbouring gesture,
			// as PanEditModus and ScaleEditModus may replace each other.
			acceptedModiAsReplacement[typeof(DragBlockModus)] = IDLE_MODUS;
			acceptedModiAsReplacement[typeof(DragCreateWireModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (ScaleEditModus)
			};
			acceptedModiAsReplacement[typeof(DragNoCoordinatesYetEditModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (PanEditModus),
				typeof (ScaleEditModus)
			};
			acceptedModiAsReplacement[typeof(HardwarePageModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (HardwarePageAnimationModus)
			};
			acceptedModiAsReplacement[typeof(HardwarePageAnimationModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (HardwarePageModus)
			};
			acceptedModiAsReplacement[typeof(IdleEditModus)] = ALL_EDIT_MODI;
			acceptedModiAsReplacement[typeof(OverlayModus)] = IDLE_MODUS;
			acceptedModiAsReplacement[typeof(PaletteSelectionEditModus)] = ALL_EDIT_MODI;
			acceptedModiAsReplacement[typeof(PanEditModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (ScaleEditModus)
			};
			// Parameter editing gives way to most modi; of the full set only SelectModi,
			// SimplePopupModus and TextEditModus are left out.
			acceptedModiAsReplacement[typeof(ParameterEditModus)] = new HashSet<Type> {
				typeof (DragBlockModus),
				typeof (DragCreateWireModus),
				typeof (DragNoCoordinatesYetEditModus),
				typeof (HardwarePageModus),
				typeof (HardwarePageAnimationModus),
				typeof (IdleEditModus),
				typeof (OverlayModus),
				typeof (PaletteSelectionEditModus),
				typeof (PanEditModus),
				typeof (ParameterEditModus),
				typeof (ScaleEditModus),
				typeof (UndoRedoModus),
				typeof (WireModus),
				typeof (ResizeStretchableModus),
				typeof (CopyPasteModus)
			};
			acceptedModiAsReplacement[typeof(ResizeStretchableModus)] = new HashSet<Type> {
				typeof (DragNoCoordinatesYetEditModus),
				typeof (IdleEditModus),
				typeof (PanEditModus),
				typeof (ScaleEditModus)
			};
			acceptedModiAsReplacement[typeof(ScaleEditModus)] = new HashSet<Type> {
				typeof (IdleEditModus),
				typeof (PanEditModus)
			};
			acceptedModiAsReplacement[typeof(UndoRedoModus)] = ALL_EDIT_MODI;
			acceptedModiAsReplacement[typeof(WireModus)] = IDLE_MODUS;
			// Any edit modus but CopyPasteModus and SimplePopupModus may replace CopyPasteModus.
			acceptedModiAsReplacement[typeof(CopyPasteModus)] = new HashSet<Type> {
				typeof (DragBlockModus),
				typeof (DragCreateWireModus),
				typeof (DragNoCoordinatesYetEditModus),
				typeof (HardwarePageModus),
				typeof (HardwarePageAnimationModus),
				typeof (IdleEditModus),
				typeof (OverlayModus),
				typeof (PaletteSelectionEditModus),
				typeof (PanEditModus),
				typeof (ParameterEditModus),
				typeof (ScaleEditModus),
				typeof (UndoRedoModus),
				typeof (WireModus),
				typeof (ResizeStretchableModus),
				typeof (SelectModi),
				typeof (TextEditModus)
			};
			acceptedModiAsReplacement[typeof(SelectModi)] = new HashSet<Type> { typeof (DragBlockModus), typeof (IdleEditModus) };
			acceptedModiAsReplacement[typeof(SimplePopupModus)] = ALL_EDIT_MODI;
			acceptedModiAsReplacement[typeof(TextEditModus)] = IDLE_MODUS;
		}


		/// <summary>
		/// Compares the runtime types of both arguments, so neither may be null.
		/// </summary>
		public static bool CanReplaceModus(Modus oldModus, Modus newModus)
		{
			return CanReplaceModus(oldModus.GetType(), newModus.GetType());
		}


		/// <summary>
		/// Example: old DragBlockModus, new ScaleEditModus finds the key, but its set holds only
		/// IdleEditModus, so the result is false.
		/// </summary>
		public static bool CanReplaceModus(Type oldModus, Type newModus)
		{
			if (!acceptedModiAsReplacement.ContainsKey(oldModus)) {
				return false;
			}
			if (acceptedModiAsReplacement[oldModus].Contains(newModus)) {
				return true;
			}
			return false;
		}


		public static bool CanPushOntoModus(Modus oldModus, Modus newModus)
		{
			return CanPushOntoModus(oldModus.GetType(), newModus.GetType());
		}


		/// <summary>
		/// Example: old WireModus, new PanEditModus is true here, while CanReplaceModus gives false
		/// for the same pair.
		/// </summary>
		public static bool CanPushOntoModus(Type oldModus, Type newModus)
		{
			if (!acceptedModiAsChildren.ContainsKey(oldModus)) {
				return false;
			}
			if (acceptedModiAsChildren[oldModus].Contains(newModus)) {
				return true;
			}
			return false;
		}


		public static bool CanTransitionToModus(Modus oldModus, Modus newModus)
		{
			return CanTransitionToModus(oldModus.GetType(), newModus.GetType());
		}

		/// <summary>
		/// True if either table allows the pair; an unknown old type yields false rather than an
		/// exception because each lookup is guarded by ContainsKey.
		/// </summary>
		public static bool CanTransitionToModus(Type oldModus, Type newModus)
		{
			if (acceptedModiAsReplacement.ContainsKey(oldModus) && acceptedModiAsReplacement[oldModus].Contains(newModus)) {
				return true;
			}
			if (acceptedModiAsChildren.ContainsKey(oldModus) && acceptedModiAsChildren[oldModus].Contains(newModus)) {
				return true;
			}
			return false;
		}
	}
}
