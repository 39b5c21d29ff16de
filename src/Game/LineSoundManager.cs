/*
 * Plays line-clear sounds from its own clones of the shared sound resources. A combo below the
 * last index layers two base sounds under a combo-specific sound, and a longer combo plays only
 * the final sound.
 */
using System;
using Kowaris_ex.DxUtility;
using static Kowaris_ex.DxUtility.DxResources;

namespace Kowaris_ex.Game
{
    internal class LineSoundManager
    {
        private readonly DxSound SingleLineSound = DxResources.SingleLineSound.Clone();
        private readonly DxSound LineBase1Sound = DxResources.LineBase1Sound.Clone();
        private readonly DxSound LineBase2Sound = DxResources.LineBase2Sound.Clone();
        private readonly DxSound[] LineSounds = new[]
        {
            LineSound00.Clone(), LineSound01.Clone(), LineSound02.Clone(), LineSound03.Clone(), LineSound04.Clone(),
            LineSound05.Clone(), LineSound06.Clone(), LineSound07.Clone(), LineSound08.Clone(), LineSound09.Clone(),
            LineSound10.Clone(), LineSound11.Clone(), LineSound12.Clone(), LineSound13.Clone(), LineSound14.Clone(),
            LineSound15.Clone()
        };

        public LineSoundManager()
        {
            LineBase1Sound.Volume = 191;
            LineBase2Sound.Volume = 191;
            LineSounds[LineSounds.Length - 1].Volume = 204;
        }


        /// <summary>
        /// This scales the current volumes, so repeated calls compound: a rate of 0.5 applied twice
        /// takes 191 to 95, then to 47.
        /// </summary>
        public void SetSoundVolumeRate(float rate)
        {
            SingleLineSound.Volume = (int)(SingleLineSound.Volume * rate);
            LineBase1Sound.Volume = (int)(LineBase1Sound.Volume * rate);
            LineBase2Sound.Volume = (int)(LineBase2Sound.Volume * rate);
            Array.ForEach(LineSounds, sound => { sound.Volume = (int)(sound.Volume * rate); });
        }


        public void PlaySingleLineSound()
            => SingleLineSound.Play();


        /// <summary>
        /// A comboCount from 0 to 14 picks one of the first 15 sounds. A count of 15 or more plays
        /// only the last sound, with no base layers.
        /// </summary>
        public void PlayLineSound(int comboCount)
        {
            if (comboCount < LineSounds.Length - 1)
            {
                LineBase1Sound.Play();
                LineBase2Sound.Play();
                LineSounds[comboCount].Play();
            }
            else
                LineSounds[LineSounds.Length - 1].Play();
        }
    }
}
