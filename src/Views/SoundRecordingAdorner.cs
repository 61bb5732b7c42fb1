/*
 * Drives the panel for recording a named sound: button sprites, mic and volume icons, a progress
 * bar with two timer labels, and an error area that grows the panel. Initialize restores a stored
 * recording into the AudioRecorder and shows its name. ValueChange turns new audio or a new name
 * into a fresh SoundRecordValue on the parameter. ShowError resizes the panel starting from the
 * height saved at initialization.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using TMPro;
using Utils;
using UI;
using BlockDefs;

namespace Views {
	public class SoundRecordingAdorner : BaseAdorner {
		public InputField NameInputField;
		public Image MicIcon;
		public Image VolumeIcon;
		public TextMeshProUGUI LeftValue;
		public TextMeshProUGUI RightValue;

		public Button PlayButton;
		public Button StopButton;
		public Button RecButton;
		public Image PlayButtonIcon;
		public Image StopButtonIcon;
		public Image RecButtonIcon;

		public Sprite PlayButtonInactive;
		public Sprite PlayButtonActive;
		public Sprite StopButtonInactive;
		public Sprite StopButtonActive;
		public Sprite RecButtonInActive;
		public Sprite RecButtonActive;
		public Sprite MicIconActive;
		public Sprite MicIconInActive;

		public RectTransform ProgressBar; // play record progress bar
		public float MinVolume;
		public float MaxVolume = 100f;
		public Sprite[] VolumeSprites;

		public AudioRecorder Recorder;

		public LayoutElement ErrorContainer;
		public TextMeshProUGUI ErrorMessage;
		public float foldingHeight;

		private float preferredHeight;
		private Vector2 orgSize;
		private string SoundName = string.Empty;

		public byte[] soundData {
			get;
			set;
		}

		public override void Initialize(IAdornable iAdornable, Model.AdornerTypeDefinition adornerTypeDefinition, AdornerContainerView container) {
			base.Initialize(iAdornable, adornerTypeDefinition, container);

			AdornerType = Model.AdornerType.SoundRecording;
			SetLayoutParamsToRectTransform();
			// Saved as the collapsed height that ShowError grows from.
			preferredHeight =  LayoutParams.PreferredHeight;

			// Only the record button starts active.
			SetVisualButtons(false, false, true);
		
			if (ParameterRawValue != null) {
				// Audio is handed to the recorder only when the stored value holds bytes, but the
				// name is restored either way. The soundData property itself is not set here.
				if ((ParameterRawValue as SoundRecordValue).soundData.Length > 0) { // if sound data exists in hidden parameter
					Recorder.SetAudioData((ParameterRawValue as SoundRecordValue).soundData);
				}
				NameInputField.text = SoundName = (ParameterRawValue as SoundRecordValue).filename;
			}
		}
		
		public void SetVisualButtons(bool play, bool stop, bool rec) {
			PlayButtonIcon.sprite = play ? PlayButtonActive : PlayButtonInactive;
			StopButtonIcon.sprite = stop ? StopButtonActive : StopButtonInactive;
			RecButtonIcon.sprite = rec ? RecButtonActive : RecButtonInActive;
		}

		public void SetProgressBar(float position, float timer1, float timer2, bool isPlayback = false) {
			position = Mathf.Clamp01(position);
			Vector2 v = ProgressBar.sizeDelta;
			// Position is a 0 to 1 fraction of the parent's width, so 0.5 in a 400-wide parent
			// gives a 200-wide bar.
			ProgressBar.sizeDelta = new Vector2(position * (ProgressBar.parent as RectTransform).rect.width, v.y);

			LeftValue.text = timer1.ToString(BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat);
			RightValue.text = timer2.ToString(BuildConfigurationManager.Instance.CurrentCultureInfo.NumberFormat);
			ProgressBar.GetComponent<Image>().color = isPlayback ? UI.Consts.DarkGrayColor : UI.Consts.BlueTextColor;
		}
		
		public void SetMicIcon(bool enable) {
			MicIcon.sprite = enable ? MicIconActive : MicIconInActive;
		}

		public void SetVolume(float soundVolume) {
			// Volume is floored to a sprite index and clamped to the array, so 2.7 picks sprite 2
			// and a negative volume picks sprite 0.
			int index = Mathf.Clamp(Mathf.FloorToInt(soundVolume), 0, VolumeSprites.Length - 1);
			VolumeIcon.sprite = VolumeSprites[index];
		}

		public void ValueChange(byte[] audioData = null, string newName = null) {
			// New audio is stored under the current name. A new name reaches the parameter only
			// once audio exists; until then it is just kept for the next recording.
			if (audioData != null) {
				SetParameterRawValue(new SoundRecordValue(SoundName, audioData));
				soundData = audioData;
			}

			if (!string.IsNullOrEmpty(newName)) {
				if (soundData != null && soundData.Length > 0) {
					SetParameterRawValue(new SoundRecordValue(newName, soundData));
				}
				SoundName = newName;
			}
		}

		public void NameChange(string newName) {
			ValueChange(null, newName);
		}

		public IEnumerator ShowError(bool show) {
			// Waits for the end of the frame so the error text is measured after it has been laid
			// out.
			yield return new WaitForEndOfFrame();
			foldingHeight = ErrorMessage.GetSizeForString(ErrorMessage.text).y;
			
			// The error area's collapsed minimum is 15, so the panel grows by the text height less
			// 15. A 300 base with 40-high text gives 325.
			LayoutParams.PreferredHeight = show ? preferredHeight + foldingHeight - 15 : preferredHeight;	// -15 to reset height
			ErrorContainer.minHeight =  show ? foldingHeight : 15;

			RectTransform rt = transform as RectTransform;
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, LayoutParams.PreferredHeight);

			Container.Resize(LayoutParams, 0.25f);
		}
	}
}
