/*
 * Builds, on first use of the class, a lookup from every SoundName value to the same base64 WAV
 * text and to its decoded bytes, so either form can be fetched by name later.
 */
using System;
using System.Collections.Generic;

namespace ZvitClientInterface
{
    public static partial class StaticSounds
    {
        private static readonly Dictionary<SoundName, string> SoundBase64Data;

        private static readonly Dictionary<SoundName, byte[]> DecodedSoundData;

        private static readonly TimeSpan ThrottleInterval;
        private static DateTime _lastPlayTime;

        // The sounds' art is missing: each name plays the same short silent WAV placeholder.
        private const string SilentWav = "UklGRuwAAABXQVZFZm10IBAAAAABAAEAQB8AAEAfAAABAAgAZGF0YcgAAACAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgA==";

        static StaticSounds()
        {
            SoundBase64Data = new Dictionary<SoundName, string>();
            DecodedSoundData = new Dictionary<SoundName, byte[]>();
            // Enum.GetValues yields every declared SoundName, so names added to the enum get
            // entries here without further changes.
            foreach (SoundName name in Enum.GetValues(typeof(SoundName)))
            {
                SoundBase64Data[name] = SilentWav;
                // Each name gets its own array from a separate decode, so altering one entry's
                // bytes leaves the others untouched.
                DecodedSoundData[name] = Convert.FromBase64String(SilentWav);
            }
        }
    }
}
