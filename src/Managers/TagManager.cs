/*
 * Names of canvases and related scene objects, kept as public static strings whose values equal
 * their field names, so callers can use these fields instead of repeating the literals.
 */
using UnityEngine;
using Utils;
using LEGO.WelraLor.Logger;

namespace Managers
{
    public class TagManager
    {
        /// <summary>
        /// Values are set when the type loads and are not readonly, so an assignment anywhere
        /// changes them for every reader.
        /// </summary>
        public static string ProgrammingCanvas = "ProgrammingCanvas";
        public static string ProgrammingCanvasContent = "ProgrammingCanvasContent";

        public static string PaletteTopCanvas = "PaletteTopCanvas";
        public static string PaletteCanvas = "PaletteCanvas";

        public static string DialogCanvas = "DialogCanvas";
        public static string PopupCanvas = "PopupCanvas";
        public static string AdornerCanvas = "AdornerCanvas";

        public static string ProgrammingCanvasBackground = "ProgrammingCanvasBackground";
        public static string ProgrammingCanvasGhostContainer = "ProgrammingCanvasGhostContainer";

        public static string HardwarePageCanvas = "HardwarePageCanvas";

        public static string PortViewCanvas = "PortViewCanvas";

        /// <summary>
        /// This names a scene object, not a canvas.
        /// </summary>
        public static string CanvasContentSizeManager = "CanvasContentSizeManager";

        public static string OverlayCanvas = "OverlayCanvas";
        public static string TemporaryWorldCanvas = "TemporaryWorldCanvas";
        public static string InnerCanvas = "InnerCanvas";
       
    }
}
