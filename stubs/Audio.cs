// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.Core.Audio. Nothing is heard: a player keeps
// its settings and writes one line naming its file when it starts playing.
using System;
using System.IO;
using NLayer;

namespace Sce.PlayStation.Core.Audio
{
    public enum SoundStatus
    {
        Stopped,
        Playing
    }

    public enum BgmStatus
    {
        Stopped,
        Playing,
        Paused
    }

    public class Sound : IDisposable
    {
        internal readonly string Filename;

        public Sound(string filename)
        {
            // The bytes are read only so that a missing file throws; no sound data is kept or
            // decoded, unlike PSM, where a Sound holds the loaded audio for its players.
            File.ReadAllBytes(filename);
            Filename = filename;
        }

        public SoundPlayer CreatePlayer()
        {
            return new SoundPlayer(Filename);
        }

        public void Dispose()
        {
        }
    }

    public class SoundPlayer : IDisposable
    {
        private readonly string filename;

        public SoundStatus Status { get; private set; }
        public bool Loop { get; set; }
        public float Volume { get; set; } = 1f;
        public float PlaybackRate { get; set; } = 1f;

        internal SoundPlayer(string filename)
        {
            this.filename = filename;
        }

        public void Play()
        {
            Status = SoundStatus.Playing;
            Console.WriteLine("[Sound] playing " + filename);
        }

        public void Stop()
        {
            Status = SoundStatus.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public class Bgm : IDisposable
    {
        internal readonly string Filename;
        internal readonly double Duration;

        public Bgm(string filename)
        {
            // NLayer opens the MP3 only to measure its length for BgmPlayer.Duration; nothing is
            // decoded for playback.
            using (var mp3 = new MpegFile(filename))
            {
                Duration = mp3.Duration.TotalSeconds;
            }
            Filename = filename;
        }

        public BgmPlayer CreatePlayer()
        {
            return new BgmPlayer(this);
        }

        public void Dispose()
        {
        }
    }

    public class BgmPlayer : IDisposable
    {
        private readonly string filename;

        public BgmStatus Status { get; private set; }
        public bool Loop { get; set; }
        public double LoopStart { get; set; }
        public double LoopEnd { get; set; }
        public double Duration { get; }
        public float Volume { get; set; } = 1f;

        internal BgmPlayer(Bgm bgm)
        {
            filename = bgm.Filename;
            Duration = bgm.Duration;
        }

        public void Play()
        {
            Status = BgmStatus.Playing;
            Console.WriteLine("[Bgm] playing " + filename);
        }

        public void Pause()
        {
            Status = BgmStatus.Paused;
        }

        public void Resume()
        {
            Status = BgmStatus.Playing;
        }

        public void Stop()
        {
            Status = BgmStatus.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
