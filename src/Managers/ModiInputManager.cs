/*
 * Forwards touch or mouse input each frame to the programming canvas's current edit modus, but
 * only for wire, wire-drag and simple popup modi. Update returns early outside programming canvas
 * mode. On any frame where the edit modus differs from last frame's, it only records the new one,
 * so pointer handling starts a frame later. Each handler returns the modus to continue with, and a
 * different one is pushed with AddModusAuto.
 */
using System.Linq;
using Modi;
using Utils;
using UnityEngine;
using UI;

namespace Managers
{
    public class ModiInputManager : Manager
    {
        /// <summary>
        /// Edit modus seen on the previous frame; null until the first frame in programming canvas
        /// mode.
        /// </summary>
        Modus oldModus;
        public override void Initialize()
        {

        }
        void Update()
        {
            int nTouches = Input.touchCount;
            Vector2 touchPos0 = PositionHelper.GetTouchPosition(0);
            Vector2 touchPos1 = PositionHelper.GetTouchPosition(1);

            ProgrammingCanvasModus programmingCanvasModus;

            if (AppManager.UIMainModus == null || !AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus))
            {
                return;
            }

            EditModus editModus = programmingCanvasModus.EditModus.Modus;
            // Handle pointer events only in modes derived from EditModus.
            if(editModus != oldModus)
            {
                oldModus = editModus;
            }
            else if (editModus is WireModus || editModus is DragCreateWireModus || editModus is SimplePopupModus)
            {
                EditModus nextEditModus; // This is set below either from HandlePointer* or from its callback.
                
                if (InputUtil.WasTouchOrMousePressed())
                {
                    nextEditModus = programmingCanvasModus.EditModus.Modus.HandlePointerDownEvent(nTouches, touchPos0, touchPos1);
                    if (nextEditModus != programmingCanvasModus.EditModus.Modus)
                    {
                        programmingCanvasModus.EditModus.AddModusAuto(nextEditModus);
                    }
                }
                // Down, move and up run in that order within one frame, and each step reads
                // EditModus.Modus afresh, so a modus added by the down step gets this frame's move
                // and up calls.
                nextEditModus = programmingCanvasModus.EditModus.Modus.HandlePointerEvent(nTouches, touchPos0, touchPos1);
                if (nextEditModus != programmingCanvasModus.EditModus.Modus)
                {
                    programmingCanvasModus.EditModus.AddModusAuto(nextEditModus);
                }
                if (InputUtil.WasTouchOrMouseReleased())
                {
                    nextEditModus = programmingCanvasModus.EditModus.Modus.HandlePointerUpEvent(nTouches, touchPos0, touchPos1);
                    if (nextEditModus != programmingCanvasModus.EditModus.Modus)
                    {
                        programmingCanvasModus.EditModus.AddModusAuto(nextEditModus);
                    }
                }
            }
        }
    }
}
