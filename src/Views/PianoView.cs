/*
 * A piano keyboard adorner for picking a note. Initialize lays out numberOfOctaves of white keys
 * across the width, then black keys over them, marks the key whose note equals the parameter's raw
 * value, and prepares an audio clip. Choosing a key sets SelectedNote, which writes the parameter
 * value and plays a short sine tone of that note. GetNote builds names such as "C5" or "D#6", and
 * PreviewNote reads the octave from a single digit.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(ToggleGroup))]
    [RequireComponent(typeof(RectTransform))]
    public class PianoView : BaseAdorner
    {
        /// <summary>
        /// With the defaults there are 14 white keys, each 252 / 14 = 18 units wide.
        /// </summary>
        public int numberOfOctaves = 2;
        public int startingOctave = 5;
        public float width = 252;
        public float height = 45;
        string selectedNote;
        AudioSource AudioSource;
        int sampleRate = 44100;
        /// <summary>
        /// previewDuration samples at sampleRate give a tone of 11025 / 44100 = 0.25 seconds.
        /// </summary>
        int previewDuration = 11025;
        float volume = 0.2f;
        float[] clipData;
        Image SelectedNodeOverlay;

        public string SelectedNote
        {
            get
            {
                return selectedNote;
            }

            // Setting a note both stores it in the adorned parameter and plays it, so every
            // assignment makes a sound.
            set
            {
                selectedNote = value;
                ParameterRawValue = value;
                PreviewNote(value);
            }
        }

        public override void Initialize(IAdornable iAdornable, AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container)
        {
            base.Initialize(iAdornable, adornerTypeDefinition, container);

            AdornerType = AdornerType.Piano;

            // Initialize the rect transform
            var rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(width, height);

            var keyCount = numberOfOctaves * 7;

            // A single shared overlay marks the selected key; UpdateSelectedKeyDisplay reparents
            // it onto whichever key is selected.
            var selectedOverlayGameObject = new GameObject("SelectedOverlay", new[] { typeof(Image) });
            SelectedNodeOverlay = selectedOverlayGameObject.GetComponent<Image>();
            (selectedOverlayGameObject.transform as RectTransform).pivot = new Vector2(0.5f, 1);

            var keyWidth = width / keyCount;
            for (var i = 0; i < keyCount; i++)
            {
                var pianoKeyViewGameObject = new GameObject($"PianoKeyView {GetNote(i)}", new[] { typeof(PianoKeyView) });

                var pianoKeyView = pianoKeyViewGameObject.GetComponent<PianoKeyView>();
                pianoKeyView.Note = GetNote(i);
                pianoKeyView.transform.SetParent(transform);

                var pianoKeyRectTransform = pianoKeyViewGameObject.transform as RectTransform;
                pianoKeyRectTransform.sizeDelta = new Vector2(keyWidth, height);
                pianoKeyRectTransform.localScale = Vector3.one;
                pianoKeyRectTransform.pivot = new Vector2(0.5f, 1);
                pianoKeyRectTransform.anchorMin = new Vector2(0, 1);
                pianoKeyRectTransform.anchorMax = new Vector2(0, 1);
                pianoKeyRectTransform.anchoredPosition = new Vector2((i + .5f) * keyWidth, 0);

                if (pianoKeyView.Note.Equals(ParameterRawValue))
                {
                    UpdateSelectedKeyDisplay(pianoKeyView);
                }
            }

            // Black keys are created after all white keys, so they are later siblings and draw
            // over them. Index i takes the sharp of white key i and sits at (i + 1) * keyWidth, on
            // the boundary with the next white key. Remainders 2 and 6 are E and B, which get no
            // black key. Black keys are 60% of the white size, 10.8 by 27 with the defaults.
            for (var i = 0; i < keyCount; i++)
            {
                if (i % 7 == 2 || i % 7 == 6) continue;

                var pianoKeyViewGameObject = new GameObject($"PianoKeyView {GetNote(i, true)}", new[] { typeof(PianoKeyView) });

                var pianoKeyView = pianoKeyViewGameObject.GetComponent<PianoKeyView>();
                pianoKeyView.Note = GetNote(i, true);
                pianoKeyView.IsBlackKey = true;
                pianoKeyView.transform.SetParent(transform);

                var pianoKeyRectTransform = pianoKeyViewGameObject.transform as RectTransform;
                pianoKeyRectTransform.sizeDelta = new Vector2(keyWidth * .6f, height * .6f);
                pianoKeyRectTransform.localScale = Vector3.one;
                pianoKeyRectTransform.pivot = new Vector2(0.5f, 1);
                pianoKeyRectTransform.anchorMin = new Vector2(0, 1);
                pianoKeyRectTransform.anchorMax = new Vector2(0, 1);
                pianoKeyRectTransform.anchoredPosition = new Vector2((i + 1) * keyWidth, 0);

                if (pianoKeyView.Note.Equals(ParameterRawValue))
                {
                    UpdateSelectedKeyDisplay(pianoKeyView);
                }
            }

            AudioSource = GetComponent<AudioSource>();
            AudioSource.volume = volume;
            AudioSource.loop = false;
            AudioSource.clip = AudioClip.Create("clip", previewDuration, 1, sampleRate, false);
            clipData = new float[previewDuration];

            SetLayoutParamsToRectTransform();
        }

        /// <summary>
        /// Gets the key name from the index of the key.
        /// </summary>
        /// <returns>The note name</returns>
        /// <param name="index">index of pianokey</param>
        /// <param name="isSharp">Black key sharp(#)?</param>
        string GetNote(int index, bool isSharp = false)
        {
            // Within one octave number the indices run C, D, E, F, G, A, B. Index 0 gives "C5", 5
            // gives "A5", 7 gives "C6", and 8 with isSharp gives "D#6".
            var octave = startingOctave + (index / 7);
            var noteIndex = (index + 2) % 7; // "+2" because starting index is set to C

            return $"{string.Empty}{(char)('A' + noteIndex)}{(isSharp ? "#" : string.Empty)}{octave}"; // return the note and octave as string
        }

        /// <summary>
        /// Index counts semitones above 440 Hz. The letter table gives the offset for octave 5, and
        /// each octave digit away from 5 shifts it by 12. So "A5" gives 12 and 880 Hz, "C#5" gives
        /// 4 and about 554 Hz, and "C6" gives 15 and about 1047 Hz. An unknown letter leaves the
        /// offset at 0.
        /// </summary>
        void PreviewNote(string note)
        {
            var index = 0f;
            var toneNameOffset = 1;
            var letter = note[0];
            switch (letter)
            {
                case 'A':
                    index = 12;
                    break;
                case 'B':
                    index = 14;
                    break;
                case 'C':
                    index = 03;
                    break;
                case 'D':
                    index = 05;
                    break;
                case 'E':
                    index = 07;
                    break;
                case 'F':
                    index = 08;
                    break;
                case 'G':
                    index = 10;
                    break;
            }
            if (note[1] == '#')
            {
                index++;
                toneNameOffset++;
            }
            index += 12 * (note[toneNameOffset] - '5');

            var frequency = 440 * Mathf.Pow(2, index / 12);
            // Fills the buffer with a full-amplitude sine, then writes it into the clip created in
            // Initialize and plays it from the start, so Initialize must have run first.
            for (var i = 0; i < clipData.Length; i++)
                clipData[i] = Mathf.Sin(2f * Mathf.PI * frequency * i / sampleRate);
            AudioSource.clip.SetData(clipData, 0);
            AudioSource.Play();
        }

        /// <summary>
        /// Loads the pressed sprite for the key's colour into the overlay, then parents the overlay
        /// to the key with zero offset and the key's size, so it covers exactly that key.
        /// </summary>
        public void UpdateSelectedKeyDisplay(PianoKeyView key)
        {
            if (key.IsBlackKey)
            {
                SelectedNodeOverlay.sprite = Managers.AppManager.Instance.SpriteManager.Load("Keyboard_Blk_Down", "");
            }
            else
            {
                SelectedNodeOverlay.sprite = Managers.AppManager.Instance.SpriteManager.Load("Keyboard_White_Key_Down", "");
            }

            var overlayRT = SelectedNodeOverlay.transform as RectTransform;
            overlayRT.SetParent(key.transform);
            overlayRT.localScale = Vector3.one;
            overlayRT.localPosition = Vector3.zero;
            overlayRT.sizeDelta = (key.transform as RectTransform).sizeDelta;
        }
    }
}
