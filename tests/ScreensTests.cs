using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DevSettingsScreenTests
    {
        [Fact]
        public void TypedHeightThresholdMovesTheSliderAndTheThreshold()
        {
            float threshold = UIScaleController.HeightThreshold;
            GameObject go = new GameObject("UIScalerDevSettings");
            UIScalerDevSettings settings = go.AddComponent<UIScalerDevSettings>();
            settings.InputField = go.AddComponent<InputField>();
            settings.Slider = go.AddComponent<Slider>();
            settings.Slider.maxValue = 10;
            settings.InputField.onValueChanged.AddListener(settings.OnInputFieldChange);
            settings.Slider.onValueChanged.AddListener(settings.OnSliderChange);
            try
            {
                settings.InputField.text = "6";

                Assert.Equal(6f, settings.Slider.value);
                Assert.Equal(6f, UIScaleController.HeightThreshold);
                Assert.Equal("6", settings.InputField.text);
            }
            finally
            {
                UIScaleController.HeightThreshold = threshold;
                Object.DestroyImmediate(go);
            }
        }
    }

    public class SoundRecorderTests
    {
        [Theory]
        [InlineData(-1f, 0, 1)]
        [InlineData(1f, 254, 255)]
        public void AFullScaleRecordingStaysAtTheEndOfTheByteRange(float sample, int low, int high)
        {
            var go = new GameObject("Recorder");
            go.SetActive(false);
            AudioRecorder recorder = go.AddComponent<AudioRecorder>();
            recorder.Record = AudioClip.Create(string.Empty, 1000, 1, 8000, false);
            recorder.Record.SetData(Enumerable.Repeat(sample, 1000).ToArray(), 0);

            Assert.All(recorder.GetAudioData(), b => Assert.InRange(b, low, high));
        }
    }
}
