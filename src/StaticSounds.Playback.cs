/*
 * Plays cached sounds asynchronously when sound is enabled. PlayAsync looks the sound up in
 * DecodedSoundData, records _lastPlayTime and plays the bytes on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DMF.Config;
using ZvitClientInterface.Client;

namespace ZvitClientInterface
{
    public static partial class StaticSounds
    {

        public static Task PlayAsync(SoundName sound)
        {
            if (!Globals.UseSound)
            {
                // With sound off, or when the sound is not cached, an already completed task is
                // returned and _lastPlayTime is not changed.
                return Task.CompletedTask;
            }
            Logger.LogTrace("PlayAsync", $"Запит на відтворення звуку: {sound}");
            if (DecodedSoundData.TryGetValue(sound, out var soundBytes))
            {
                _lastPlayTime = DateTime.Now;
                Logger.LogTrace("PlayAsync", $"Відтворення звуку {sound} розпочато.");
                // PlaySync blocks until the sound ends, so the returned task completes only after
                // playback.
                return Task.Run(delegate
                {
                    PlaySoundFromBytes(soundBytes);
                });
            }
            Logger.LogTrace("PlayAsync", $"Звук {sound} не знайдено у кеші.");
            return Task.CompletedTask;
        }

        private static void PlaySoundFromBytes(byte[] soundBytes)
        {
            // Playback errors are swallowed, so the task never faults.
            try
            {
                using MemoryStream stream = new MemoryStream(soundBytes);
                using System.Media.SoundPlayer player = new System.Media.SoundPlayer(stream);
                player.PlaySync();
            }
            catch
            {
            }
        }
    }
}
