/*
 * A lobby tile for one saved program, with two modes. In default mode a click opens the program
 * named ProgramName. In edit mode a click toggles a highlight and reports the selection through
 * onEditToggled. Clicking the label raises onEditNameActivated so a listener can start renaming.
 * Start waits one frame before sizing the highlight and label to the tile and attaching the
 * label's click handler.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class ProgramButton : MonoBehaviour
    {
        /// <summary>
        /// Listeners get the program name and whether it is now selected.
        /// </summary>
        public delegate void OnEditToggled(string programName, bool activated);
        public delegate void OnEditNameActivated(string programName);
        
        public OnEditToggled onEditToggled;
        public OnEditNameActivated onEditNameActivated;

        private bool isSelected;

        /// <summary>
        /// Set only through SetText, so it always matches the label text.
        /// </summary>
        public string ProgramName { get; private set; }
        
        protected Button button;
        protected Button textButton;
        protected TextMeshProUGUI text;

        protected GameObject highlight;

        private void Awake()
        {
            button = GetComponent<Button>();
            text = GetComponentInChildren<TextMeshProUGUI>();
            textButton = text.GetComponent<Button>();

            // Requires a child named "Highlight"; Start and ToggleHighlight depend on it.
            highlight = transform.FindChild("Highlight").gameObject;
        }

        private IEnumerator Start()
        {
            // Waiting until the end of the first frame lets layout give the rects their final
            // sizes before they are copied.
            yield return new WaitForEndOfFrame();
            
            RectTransform rectTransform = transform as RectTransform;
            RectTransform highlightRectTransform = highlight.transform as RectTransform;
            highlightRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width);
            highlightRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.height);
            // The highlight starts hidden, which matches isSelected starting as false.
            highlight.gameObject.SetActive(false);

            RectTransform buttonRectTransform = button.transform as RectTransform;
            text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonRectTransform.rect.width);
            
            textButton.onClick.AddListener(OnTextClicked);
        }

        public void SetText(string newText)
        {
            ProgramName = newText;
            text.text = newText;
            text.color = Consts.WhiteColor;
        }

        public void AddCallback(UnityEngine.Events.UnityAction callback)
        {
            button.onClick.AddListener(callback);
        }

        public void RemoveCallback()
        {
            button.onClick.RemoveAllListeners();
        }

        private void ToggleHighlight(bool activate)
        {
            if (highlight)
            {
                highlight.SetActive(activate);
            }
        }

        public virtual void SetDefaultMode()
        {
            button.onClick.RemoveAllListeners();

            // The lambda reads ProgramName only when clicked, so a rename made later through
            // SetText is still opened by its new name.
            button.onClick.AddListener(() => OnSavedProgramButtonPressed(this.ProgramName));

            // Sprite swapping is turned back on here because SetEditMode turns transitions off.
            button.transition = Selectable.Transition.SpriteSwap;

            textButton.interactable = true;
        }

        public virtual void SetEditMode()
        {
            button.onClick.RemoveAllListeners();

            button.onClick.AddListener(() => ToggleSelection());

            button.transition = Selectable.Transition.None;
            // With the label not interactable, renaming can only start in default mode.
            textButton.interactable = false;
        }

        private void OnSavedProgramButtonPressed(string programName)
        {
            if (!(AppManager.UIMainModus.Modus is Modi.LobbyModus))
            {
                return;
            }

            // Records an event, then opens the programming canvas for the program with this name.
            AppManager.Instance.Flurry.LogEvent("Lobby Open Existing Program");

            AppManager.Instance.LobbyManager.ShowProgrammingCanvas(programName);
        }

        private void ToggleSelection()
        {
            // The highlight is set to the new state before the flag flips, and the callback then
            // reports the new value.
            ToggleHighlight(!isSelected);
            isSelected = !isSelected;

            if (onEditToggled != null)
            {
                onEditToggled(ProgramName, isSelected);
            }
        }
        
        public void OnTextClicked()
        {
            if (onEditNameActivated != null)
            {
                onEditNameActivated(ProgramName);
            }
        }

        public void SetSelection(bool select)
        {
            ToggleHighlight(select);
            // Unlike ToggleSelection this sets a given state, and it still notifies listeners even
            // when the state does not change.
            isSelected = select;

            if (onEditToggled != null)
            {
                onEditToggled(ProgramName, isSelected);
            }
        }
    }
}
