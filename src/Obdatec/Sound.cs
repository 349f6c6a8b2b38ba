using UnityEngine;

namespace Obdatec
{
    /// <summary>
    /// Turns all game audio off while an ad plays and on again when it reports back.
    /// </summary>
    public static class Sound
    {
        public static void SoundMute()
        {
            AudioListener.volume = 0;
        }

        public static void SoundOpen()
        {
            AudioListener.volume = 1;
        }
    }
}
