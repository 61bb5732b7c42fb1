/*
 * Records up to eight seconds of mono microphone audio at 8000 Hz and plays it back. Update
 * refreshes a recording adorner's buttons, mic icon, volume meter and progress bar each frame.
 * Stop ends a recording, converts the clip to bytes, trims near-silent ends, reports the bytes to
 * the adorner and reloads them as Record through SetAudioData. The Position setter forwards each
 * change to the adorner, so Adorner must be set before Awake.
 */
using System.Collections.Generic;
using LEGO.WelraLor.Logger;
using UnityEngine;
using UnityEngine.UI;

public class AudioRecorder : MonoBehaviour
{
    const int sampleRate = 8000;  // 8kHz - system standard

    const int maxLength = 8;    // 8s
    /// <summary>
    /// Serves both as the sample count for the volume meter and as the byte value treated as
    /// silence.
    /// </summary>
    const int dec = 128;

    private static readonly LEGO.WelraLor.Logger.ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    public Views.SoundRecordingAdorner Adorner;
    public bool IsValid { get; private set; }
    public AudioClip Record { get; set; }
    public AudioSource Audioplayer;
    public Image VolumeImage;
    private float position = 0.0f;
    public float Position
    {
        get { return position; }
        private set
        {
            Adorner.SetProgressBar(value / Length, value, Length, IsPlayback);
            position = value;
        }
    }

    public float Length { get; private set; }

    public bool IsRecording
    {
        get { return IsValid && Microphone.IsRecording(Device); }
    }

    public bool IsPlayback
    {
        get { return Audioplayer != null && Audioplayer.isPlaying; }
    }

    public int Volume { get; private set; }

    private string Device;
    private float timer;
    private bool recordingStarted;

    private void Awake()
    {
        IsValid = FindMicrophone(out Device);
        // Set before Position because the Position setter divides by Length.
        Length = maxLength;
        Position = 0;
    }

    private void OnDestroy()
    {
        Stop();
    }

    private void Update()
    {
        // The three flags are true when idle with a clip, while recording or playing, and when
        // idle.
        Adorner.SetVisualButtons(!IsRecording && !IsPlayback && Record != null, IsRecording || IsPlayback, !IsRecording && !IsPlayback);
        Adorner.SetMicIcon(IsRecording);
        Adorner.SetVolume(0);

        if(IsRecording)
        {
            int pos = Microphone.GetPosition(Device);
            // Reads the 128 samples just behind the write head, once enough samples have been
            // written.
            if (pos - (dec + 1) > 0)
            {
                float[] waveData = new float[dec];
                Record.GetData(waveData, pos - (dec + 1));
                AdjustVolume(waveData, 2);
            }

            Position = pos / (float)sampleRate;

            // The non-looping clip holds 8 × 8000 = 64000 samples, so reaching this position means
            // it is full.
            if (pos == maxLength * sampleRate)
            {
                Stop();
            }
        }
        else if (recordingStarted)
        {
            // The microphone stopped on its own after a recording began, so the recording is
            // finished the same way Stop finishes it.
            Stop();
        }
        else if (IsPlayback)
        {
            timer += Time.deltaTime;
            float[] waveData2 = new float[dec];
            Audioplayer.GetOutputData(waveData2, 0);
            AdjustVolume(waveData2, 3);
            if (timer >= Length)
            {
                Position = 0;
            }
            else
            {
                Position = timer;
            }

        }

    }

    /// <summary>
    /// Uses the peak absolute sample, scaled by the sprite count and scaleFactor: peak 0.25 with 4
    /// sprites and factor 2 gives 2.
    /// </summary>
    private void AdjustVolume(float[] waveData, float scaleFactor = 1.0f)
    {
        var maxValue = 0f;

        for (int i = 0; i < dec; i++)
        {
            var sq = waveData[i] * waveData[i];
            if (maxValue < sq)
                maxValue = sq;
        }
        var volume = Mathf.Sqrt(maxValue) * Adorner.VolumeSprites.Length * scaleFactor;

        Adorner.SetVolume(volume);
    }

    public void SetAudioData(byte[] data)
    {
        Adorner.soundData = data;
        float[] floatData = new float[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            // Maps bytes around 128 to floats: 0 gives -1, 128 gives 0 and 255 gives about 0.99.
            floatData[i] = data[i] / (float)dec - 1f;
        }

        // Empty data leaves no clip, since a clip cannot have zero samples.
        if (floatData.Length == 0)
        {
            Record = null;
            Length = maxLength;
            Position = 0;
            return;
        }
        Record = AudioClip.Create(string.Empty, floatData.Length, 1, sampleRate, false);
        Record.SetData(floatData, 0);
        // Seconds are samples divided by 8000, so 16000 bytes give 2 s.
        Length = Record.length;
        Position = 0;
    }

    public byte[] GetAudioData()
    {
        float[] samples32bit = new float[Record.samples];
        Record.GetData(samples32bit, 0);
        return Utils.MediaUtil.Convert32bitAudio(samples32bit);
    }

    public void StartRecording()
    {
        if (!IsRecording && !IsPlayback)
        {
            Length = maxLength;
            Record = Microphone.Start(Device, false, maxLength, sampleRate);
            // Stays false when no clip is returned, so Update and Stop ignore the attempt.
            recordingStarted = Record != null;
        }
    }

    public void Stop()
    {
        if(IsRecording || recordingStarted)
        {
            // Cleared first so the next Update does not call Stop again.
            recordingStarted = false;
            Microphone.End(Device);
            byte[] resultData = GetAudioData();
            TrimSilence(ref resultData);
            Adorner.ValueChange(resultData, null);
            SetAudioData(resultData);
        }
        else if(IsPlayback)
        {
            Audioplayer.Stop();
        }

        VolumeImage.sprite = Adorner.VolumeSprites[0];
        Position = 0;
        timer = 0.0f;
    }

    public void PlayBack()
    {
        if(!IsRecording && !IsPlayback)
        {
            Audioplayer.PlayOneShot(Record);
            timer = 0.0f;
        }
    }

    /// <summary>
    /// Tries the default device, then each listed device, with a one-second clip that is ended at
    /// once, and returns the first that works. Exceptions are logged and skipped. When no device
    /// works, Device is empty and IsRecording stays false.
    /// </summary>
    bool FindMicrophone(out string Device)
    {
        try
        {
            AudioClip nullClip = Microphone.Start(string.Empty, false, 1, sampleRate );
            if (nullClip != null)
            {
                Microphone.End(null);
                Device = string.Empty;
                return true;
            }

        }
        catch (System.Exception e)
        {
            logger.Warn("Got exception while recording: " + e);
        }

        foreach (string device in Microphone.devices)
        {
            try
            {
                AudioClip clip = Microphone.Start(device, false, 1, sampleRate);
                if (clip != null)
                {
                    Microphone.End(device);
                    Device = device;
                    return true;
                }

            }
            catch (System.Exception e)
            {
                logger.Warn("Got exception while recording: " + e);
            }
        }

        Device = string.Empty;
        return false;
    }

    /// <summary>
    /// Drops leading and trailing bytes within 2 of 128. [128,129,140,127,128] becomes
    /// [140,127,128] after the first loop, then [140]. Input that is silent throughout becomes
    /// empty.
    /// </summary>
    static void TrimSilence(ref byte[] oClip)
    {
        List<byte> clip = new List<byte>(oClip);

        int i = 0;
        for (; i < clip.Count; i++)
        {
            if (Mathf.Abs(clip[i] - dec) > 2) break;
        }
        clip.RemoveRange(0, i);

        i = clip.Count - 1;
        for (; i >= 0; i--)
        {
            if (Mathf.Abs(clip[i] - dec) > 2) break;
        }
        clip.RemoveRange(i + 1, clip.Count - i - 1);

        oClip = clip.ToArray();
    }
}
