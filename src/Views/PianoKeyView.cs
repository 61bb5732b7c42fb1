/*
 * A single key of a PianoView keyboard. On Start it takes the normal and pressed sprites for its
 * colour and joins the parent's ToggleGroup, so only one key stays on. When switched on, it writes
 * its Note into the parent's SelectedNote and moves the selection overlay onto itself.
 */
using UnityEngine.UI;
using UnityEngine;
namespace Views
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Toggle))]
    [RequireComponent(typeof(Image))]
    public class PianoKeyView : MonoBehaviour
    {
        public string Note { get; set; }
        public bool IsBlackKey { get; set; }
        private Toggle toggle;
        private PianoView parentPianoView;

        private void Start()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // IsBlackKey must be set before Start runs; PianoView sets it right after creating
            // each black key.
            this.Initialize(this.IsBlackKey);
        }

        private void Initialize(bool isBlackKey)
        {
            this.IsBlackKey = isBlackKey;
            var spriteManager = Managers.AppManager.Instance.SpriteManager;

            // The parent must carry both a PianoView and a ToggleGroup, since both are read from
            // transform.parent.
            parentPianoView = transform.parent.GetComponent<PianoView>();
            this.toggle = GetComponent<Toggle>();

            var spriteState = toggle.spriteState;

            if (isBlackKey)
            {
                GetComponent<Image>().sprite = spriteManager.Load("Keyboard_Blk", "");
                spriteState.pressedSprite = spriteManager.Load("Keyboard_Blk_Down", "");
            }
            else
            {
                GetComponent<Image>().sprite = spriteManager.Load("Keyboard_White_Key", "");
                spriteState.pressedSprite = spriteManager.Load("Keyboard_White_Key_Down", "");
            }

            toggle.spriteState = spriteState;

            // Only the switch to on does anything; a key turning off because another key in the
            // group was chosen is ignored.
            toggle.onValueChanged.AddListener((state) =>
            {
                if (state)
                {
                    parentPianoView.SelectedNote = Note;
                    parentPianoView.UpdateSelectedKeyDisplay(this);
                }
            });

            toggle.group = transform.parent.GetComponent<ToggleGroup>();
            toggle.targetGraphic = GetComponent<Image>();
            toggle.transition = Selectable.Transition.SpriteSwap;
        }
    }
}
