/*
 * Plays numbered clips loaded from Resources on one AudioSource: PlaySound stops any clip still
 * playing before starting the new one, and GetSoundLength returns a clip's duration, or 0 when
 * none is found. Start must run before PlaySound.
 */
using System;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Managers
{
    public class AudioManager : MonoBehaviour
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private AudioSource audioSource;

        private void Start()
        {
            // Reuses an AudioSource already on the object, adding one only when none exists.
            this.audioSource = GetComponent<AudioSource>();
            if (this.audioSource == null)
            {
                this.audioSource = gameObject.AddComponent<AudioSource>();
            }

            this.audioSource.playOnAwake = false;
        }

        public void PlaySound(string sound)
        {
            var clip = GetAudioClipFromString(sound);
            if (clip == null)
            {
                logger.Warn(String.Format("Tying to play sound {0}, but could not find audio clip", sound));
                return;
            }

            if (this.audioSource.isPlaying)
            {
                this.audioSource.Stop();
            }

            this.audioSource.clip = clip;
            this.audioSource.Play();
        }

        public static float GetSoundLength(string sound)
        {
            var clip = GetAudioClipFromString(sound);
            return clip != null ? clip.length : 0;
        }

        private static AudioClip GetAudioClipFromString(string sound)
        {
            int soundNumber;
            if (!Int32.TryParse(sound, out soundNumber))
            {
                logger.Warn(String.Format("Tying to play sound {0}, but input string was not a number", sound));
                return null;
            }

            // Only numbers 1 to 20 are accepted; anything else, including text that is not an
            // integer, yields null.
            if (soundNumber < 1 || soundNumber > 20)
            {
                logger.Warn(String.Format("Tying to play sound {0}, but input number was not between 1 and 20", soundNumber));
                return null;
            }

            // Make sure the resource always have two digits per number, even for numbers < 10.
            // it's prettier that way
            string resource = sound;
            // Example: "7" loads Sounds/07, while "12" keeps the caller's string and loads
            // Sounds/12.
            if (soundNumber < 10)
            {
                resource = "0" + soundNumber;
            }

            // Resources.Load returns null when no clip exists at that path, which PlaySound logs
            // and GetSoundLength turns into 0.
            return Resources.Load<AudioClip>(String.Format("Sounds/{0}", resource));
        }
    }
}
