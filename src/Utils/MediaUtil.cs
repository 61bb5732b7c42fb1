using System;
using UnityEngine;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Utils
{
    public class MediaUtil
    {
        private static System.Random rnd;


        #region Static Methods

        #region Sound Methods

        /// <summary>
        /// This Method adds the 8-byte RSF header to the audio data byte[], the one RemoveRSFHeader takes off
        /// This is needed to ensure compatibility to htxt
        /// </summary>
        /// <param name="soundData">referenced soundData array. Used to ensure performance by not copying the array unnecessarily</param>
        public static void AddRSFHeader(ref byte[] soundData)
        {
            // The length is cast to ushort, so lengths above 65535 wrap, e.g. 70000 becomes 4464.
            // On a little-endian host the header gets the high byte first: 1000 (0x03E8) gives
            // 0x03, 0xE8.
            byte[] tempLen = BitConverter.GetBytes((ushort)soundData.Length);
            byte[] rsfHeader = { 0x01, 0x00, tempLen[1], tempLen[0], 0x1F, 0x40, 0x00, 0x00 };

            // The result is 8 bytes longer, e.g. 1000 bytes of data give 1008.
            byte[] newData = new byte[rsfHeader.Length + soundData.Length];
            System.Buffer.BlockCopy(rsfHeader, 0, newData, 0, rsfHeader.Length);
            System.Buffer.BlockCopy(soundData, 0, newData, rsfHeader.Length, soundData.Length);

            //return the result arry
            soundData = newData;
            return;
        }

        /// <summary>
        /// Remove the first 8 bytes of audio data returned by playground server
        /// </summary>
        /// <param name="soundData">referenced soundData array. Used to ensure performance by not copying the array unnecessarily</param>
        public static void RemoveRSFHeader(ref byte[] soundData)
        {
            // Input must be at least 8 bytes long, or the array allocation throws.
            byte[] newSoundData = new byte[soundData.LongLength - 8];
            Array.Copy(soundData, 8, newSoundData, 0, newSoundData.Length);

            soundData = newSoundData;
        }

        /// <summary>
        /// Convert the incoming floats (-1 to 1) to 32bit dithered bytes (0 to 255, center 128)
        /// </summary>
        /// <param name="audioData">audio intput floats (-1 to 1)</param>
        /// <returns>audio output bytes (0 to 255, center 128)</returns>
        public static byte[] Convert32bitAudio(float[] audioData)
        {
            initRand();
            int randPrev = rand();
            int randCurrent;
            float over = 0;
            float prev = 0;
            float dcfilter = .1f;

            // offset = 127.5 and step = 1/127.5, about 0.00784. d adds half a step so the cast
            // rounds: a sample of 0 becomes 127.5 * 1.0039 = 128, 1 becomes 255 and -1 becomes 0.
            float qrange = 2f;                  // the step range in a 8-bit signed quantizer is 2  -1 to 1
            float offset = 255 / qrange;        // multiply the signal to be centered at 128  
            float step = 1 / offset;
            // Both random values lie in [0, 65534], so the dither term stays within plus or minus
            // one step.
            float noiseshape = step / 65535f;
            float d = step * .5f;
            float result;
            byte[] returnAudio = new byte[audioData.Length];

            for (int i = 0; i < audioData.Length; i++)
            {
                //generate sample rectangular dither between -.5 and +.5
                randCurrent = randPrev;                 //old last
                randPrev = rand();                      // new last
              
                result = (audioData[i] + 1);  // make sure it's not negative
                // Error feedback adds 0.1 * (2 * over - prev), taken from the quantization errors
                // of the two previous samples.
                result += dcfilter * (over + over - prev);
                float total = result + d + (noiseshape * (randPrev - randCurrent));
                returnAudio[i] = (byte)Mathf.Clamp(offset * total, 0, 255);

                prev = over;
                // This is the quantization error of this sample, carried into the next two
                // samples.
                over = result - (step * returnAudio[i]);
            }
            return returnAudio;
        }

        #endregion

        #region helper Methods
        static void initRand()
        {
            rnd = new System.Random();
        }

        static int rand()
        {
            return rnd.Next(65535);
        }
        #endregion
        #endregion
    }
}
