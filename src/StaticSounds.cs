using System;
using System.Collections.Generic;

namespace ZvitClientInterface
{
    public static partial class StaticSounds
    {
        private static readonly Dictionary<SoundName, string> SoundBase64Data;

        /// <summary>
        /// Decoded audio cache, keyed like SoundBase64Data.
        /// </summary>
        private static readonly Dictionary<SoundName, byte[]> DecodedSoundData;

        private static readonly TimeSpan ThrottleInterval;
        /// <summary>
        /// Used with ThrottleInterval to space out plays.
        /// </summary>
        private static DateTime _lastPlayTime;
    }
}
