/*
 * Caches and plays sound effects and background music through the PSM audio classes. Each effect
 * is kept as a Sound plus one SoundPlayer made from it, both keyed by filename; they are loaded on
 * first play or by PreLoadEffect and released together by UnloadEffect. Music tracks are loaded
 * into a four-slot array in call order, and one BgmPlayer at a time is made from a chosen track,
 * each new one stopping and disposing the previous. Random pitches and random track choice draw on
 * the shared Random in TALLEVIAConfig.
 */
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core.Audio;

namespace NorlaTix
{
    public static class AudioCache
    {
        #region Variables

            // audio file paths
            public static string EFFECT_FILE_PATH = @"/Application/Resources/Audio/Effects/";
            public static string MUSIC_FILE_PATH = @"/Application/Resources/Audio/Music/";

            // loop variables
            private static double loopStart = 0.0512;
            /// <summary>
            /// SetLoop subtracts loopEnd from the track duration, so 0 puts the loop end at the
            /// very end of the track.
            /// </summary>
            private static double loopEnd = 0;

            // sound levels
            public static float sfxVolume = 0.5f;
            public static float bgmVolume = 0.5f;
            /// <summary>
            /// Within this class, _sounds and _soundEffects hold the same keys: only PreLoadEffect
            /// adds to them and only UnloadEffect removes, always in pairs.
            /// </summary>
            private static Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();

            // vars
            public static Dictionary<string, SoundPlayer> _soundEffects = new Dictionary<string, SoundPlayer>();
            public static string currentBgmName;

            // background music variables...
            public static Bgm[] BgmFiles = new Bgm[4];//array to hold beats for background music
            /// <summary>
            /// Null until the first PlayBackgroundMusic call; afterwards it holds the one live
            /// music player.
            /// </summary>
            public static BgmPlayer _bgmPlayer;  // used to run track in the bgm player
            /// <summary>
            /// Both the next free slot in BgmFiles and the count of loaded tracks;
            /// PlayRandomBackgroundMusic picks below it and UnloadBackgroundMusic resets it to 0.
            /// </summary>
            private static int arrayCounter = 0;  // track the current item being used within the array
            /// <summary>
            /// Set true by play and resume, false by pause, stop and unload;
            /// IsBackgroundMusicPlaying reports this flag without asking the player, so a
            /// non-looping track that ends by itself still reads true.
            /// </summary>
            private static bool bgmMusicState = false;
        #endregion

            #region Effects Methods

            public static void SetEffectsDirectory(string directory)
            {
                // Affects only later loads; since the cache is keyed by filename alone, a
                // same-named file already cached keeps playing from the old directory.
                EFFECT_FILE_PATH = directory;
            }

            public static void SetMusicDirectory(string directory)
            {
                MUSIC_FILE_PATH = directory;
            }

            // loads the sound file
            public static void PreLoadEffect(string filename)
            {
                // Repeat preloads do nothing; the Sound is kept alive beside its player until
                // UnloadEffect disposes both.
                if (!_sounds.ContainsKey(filename))
                {
                    _sounds[filename] = new Sound(EFFECT_FILE_PATH + @filename);
                    // One player per file, so loop, pitch and volume set for a file persist across
                    // every later play of it.
                    SoundPlayer sfx = _sounds[filename].CreatePlayer();
                    _soundEffects.Add(filename, sfx);
                }
            }

            // removes a sound file from the program
            public static void UnloadEffects()
            {
                StopAllEffects();
                // Keys are copied first because UnloadEffect removes entries, and removing from a
                // Dictionary during foreach over it throws InvalidOperationException.
                List<string> keys = new List<string>();

                // loop through all sounds effects...
                foreach (var sfx in _soundEffects)
                {
                    keys.Add(sfx.Key);
                }

                // unload each sound effect...
                foreach (var audioFile in keys)
                {
                    UnloadEffect(audioFile);
                }
            }

            // unloads a single sound effect
            public static void UnloadEffect(string filename)
            {
                if (_soundEffects.ContainsKey(filename))
                {
                    // After both objects are disposed and both keys dropped, a later PlayEffect
                    // reloads the file from EFFECT_FILE_PATH.
                    _sounds[filename].Dispose();
                    _soundEffects[filename].Dispose();
                    _sounds.Remove(filename);
                    _soundEffects.Remove(filename);
                }
            }

            // plays a sound file
            public static void PlayEffect(string filename)
            {
                if (!_soundEffects.ContainsKey(filename))
                {
                    // First play of an unknown file loads it here, so callers need not preload.
                    PreLoadEffect(filename);              // preload sound if it does not exist...
                }

                // check to see if cache contains sound file
                if (_soundEffects.ContainsKey(filename))
                {
                    _soundEffects[filename].Play();
                }
            }

            public static void PlayEffect(string filename, bool loop)
            {
                if (!_soundEffects.ContainsKey(filename))
                    PreLoadEffect(filename);

                // check to see if cache contains sound file
                if (_soundEffects.ContainsKey(filename))
                {
                    // Loop stays set on the shared player, so later plain PlayEffect calls keep
                    // looping until LoopEffect or StopEffect clears it.
                    _soundEffects[filename].Loop = loop;
                    _soundEffects[filename].Play();
                }
            }

            public static void LoopEffects()
            {
                foreach (var sfx in _soundEffects)
                {
                    // Only marks every cached player to loop; nothing is started.
                    sfx.Value.Loop = true;
                }
            }

            public static void LoopEffect(string filename, bool loop)
            {
                if (_soundEffects.ContainsKey(filename))
                {
                    _soundEffects[filename].Loop = loop;
                    // Turning looping off also stops the effect at once instead of letting the
                    // current pass finish.
                    if (!loop)
                    {
                        _soundEffects[filename].Stop();
                    }
                }
            }

            // plays an audio file at a random pitch
            public static void PlayEffectWithRandomPitch(string filename, float minPitch, float maxPitch)
            {
                // NextDouble is in [0, 1), so min 0.9 and max 1.1 with a draw of 0.5 give 0.5 *
                // 0.2 + 0.9 = 1.0.
                float randomPitch = ((float)TALLEVIAConfig.RANDOM.NextDouble() * (maxPitch - minPitch) + minPitch);
                SetEffectPitch(filename, randomPitch);
                PlayEffect(filename);
            }

            // plays an audio file at a new pitch
            public static void PlayEffect(string filename, float pitch)
            {
                // The pitch is set before PlayEffect loads the file, so it applies only to an
                // effect already cached; call PreLoadEffect first for the first play to use it.
                SetEffectPitch(filename, pitch);
                PlayEffect(filename);
            }

            // plays an audio file at a new pitch
            public static void PlayEffect(string filename, float pitch, float volume)
            {
                // Volume and pitch are left on the shared player and carry over to later plays of
                // the same file.
                SetEffectVolume(filename, volume);
                SetEffectPitch(filename, pitch);
                PlayEffect(filename);
            }

            // provides the capability to lower the pitch of a sound effect
            public static void SetEffectPitch(string filename, float effectRate)
            {
                if (_soundEffects.ContainsKey(filename))
                {
                    // PlaybackRate changes playback speed, which shifts the pitch with it.
                    _soundEffects[filename].PlaybackRate = effectRate;
                }
            }

            // provides the capability to lower the pitch of a sound effect randomly
            public static void SetEffectWithRandomPitch(string filename, float minPitch, float maxPitch)
            {
                float randomPitch = ((float)TALLEVIAConfig.RANDOM.NextDouble() * (maxPitch - minPitch) + minPitch);
                SetEffectPitch(filename, randomPitch);
            }

            // change the global sound effects volume
            public static void SetEffectsVolume(float volume)
            {
                // adjust all the sound level volumes
                foreach (var sfx in _soundEffects)
                {
                    // Reaches only players already cached at the time of the call.
                    sfx.Value.Volume = volume;
                }

                sfxVolume = volume;
            }

            public static void SetEffectVolume(string filename, float volume)
            {
                if (_soundEffects.ContainsKey(filename))
                {
                    _soundEffects[filename].Volume = volume;
                }
            }

            // stops an effect from playing
            public static void StopEffect(string filename)
            {
                // check to see if cache contains sound file
                if (filename != null)
                {
                    // The null test above is needed because Dictionary.ContainsKey throws
                    // ArgumentNullException for a null key.
                    if (_soundEffects.ContainsKey(filename))
                    {
                        // Loop is cleared before stopping so a later plain PlayEffect plays once
                        // instead of looping.
                        _soundEffects[filename].Loop = false;
                        _soundEffects[filename].Stop();
                    }
                }
            }

            // stops all sound effects from playing...
            public static void StopAllEffects()
            {
                // StopEffect changes only the players, not the dictionary, so iterating it
                // directly is allowed here, unlike in UnloadEffects.
                foreach (var sfx in _soundEffects)
                {
                    StopEffect(sfx.Key);
                }
            }


            public static bool IsEffectPlaying(string filename)
            {
                if (_soundEffects.ContainsKey(filename))
                {
                    if (_soundEffects[filename].Status == SoundStatus.Playing)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return true;
            }

            // plays a sound effect at an increasing musical pitch
            public static void PlayEffectWithEscalatingPitch(string filename, int multiplier)
            {
                // Multipliers 0 to 5 pick fixed rates rising from 1.0 to 1.334839, so 3 plays at
                // 1.189207; a negative or larger value falls back to 1.0.
                switch (multiplier)
                {
                    case 0:
                        SetEffectPitch(filename, 1.0f);
                        PlayEffect(filename);
                        break;

                    case 1:
                        SetEffectPitch(filename, 1.059463f);
                        PlayEffect(filename);
                        break;

                    case 2:
                        SetEffectPitch(filename, 1.122462f);
                        PlayEffect(filename);
                        break;

                    case 3:
                        SetEffectPitch(filename, 1.189207f);
                        PlayEffect(filename);
                        break;

                    case 4:
                        SetEffectPitch(filename, 1.259921f);
                        PlayEffect(filename);
                        break;

                    case 5:
                        SetEffectPitch(filename, 1.334839f);
                        PlayEffect(filename);
                        break;

                    default:
                        SetEffectPitch(filename, 1.0f);
                        PlayEffect(filename);
                        break;
                }
            }

            #endregion

            #region Background Music Methods

            // Pre-loads a .bgm file for playback later on
            public static void PreLoadBackgroundMusic(string filename)
            {
                // Add bgm file to BgmFiles array
                BgmFiles[arrayCounter] = new Bgm(MUSIC_FILE_PATH + @filename);  // load file to memory
                // At most four tracks can be preloaded between unloads: a fifth writes past
                // BgmFiles and throws IndexOutOfRangeException; the same file loaded twice takes
                // two slots.
                arrayCounter++;   // increment array counter
            }

            // removes the background music from memory
            public static void UnloadBackgroundMusic()
            {
                // Resetting the counter and nulling each slot lets the next preload refill from
                // slot 0; the current BgmPlayer is only stopped and stays in _bgmPlayer until the
                // next PlayBackgroundMusic disposes it.
                arrayCounter = 0;
                StopBackgroundMusic();
                bgmMusicState = false;
                for (int i = 0; i < BgmFiles.Length; i++)
                {
                    if (BgmFiles[i] != null)
                    {
                        BgmFiles[i].Dispose();
                        BgmFiles[i] = null;
                    }
                }
            }

            public static bool IsBackgroundMusicPlaying()
            {
                return bgmMusicState;
            }

            // plays a song from a track in memory
            public static void PlayBackgroundMusic(Bgm BgmFile)
            {
                if (_bgmPlayer != null)
                {
                    // The old player is stopped and disposed before a new one is made, so only one
                    // track plays at a time; a null BgmFile throws NullReferenceException at
                    // CreatePlayer.
                    StopBackgroundMusic();
                    _bgmPlayer.Dispose();
                }
                _bgmPlayer = BgmFile.CreatePlayer();
                _bgmPlayer.Play();
                bgmMusicState = true;
            }

            // plays a song from a track in memory
            public static void PlayBackgroundMusic(Bgm BgmFile, bool loop)
            {
                if (_bgmPlayer != null)
                {
                    StopBackgroundMusic();
                    _bgmPlayer.Dispose();
                }
                _bgmPlayer = BgmFile.CreatePlayer();

                if (loop)
                {
                    // SetLoop runs after CreatePlayer so it configures the new player, and before
                    // Play so the loop points apply from the start.
                    SetLoop();
                }

                _bgmPlayer.Play();
                bgmMusicState = true;
            }

            // plays a song from a track in memory
            public static void PlayBackgroundMusic(Bgm BgmFile, float volume)
            {
                if (_bgmPlayer != null)
                {
                    StopBackgroundMusic();
                    _bgmPlayer.Dispose();
                }
                _bgmPlayer = BgmFile.CreatePlayer();
                // This volume belongs to this player only; the next PlayBackgroundMusic makes a
                // player at its default volume.
                _bgmPlayer.Volume = volume;
                _bgmPlayer.Play();
                bgmMusicState = true;
            }

            public static void PlayRandomBackgroundMusic()
            {
                // The upper bound is exclusive, so with three tracks loaded the pick is 0, 1 or 2;
                // at least one track must be preloaded, or slot 0 is null and CreatePlayer throws
                // NullReferenceException.
                int songPicker = TALLEVIAConfig.RANDOM.Next(0, arrayCounter);
                PlayBackgroundMusic(BgmFiles[songPicker]);
                bgmMusicState = true;
            }

            // pauses background music
            public static void PauseBackgroundMusic()
            {
                if (_bgmPlayer != null)
                {
                    // A player already paused is left alone, which keeps the flag from being
                    // cleared twice.
                    if (_bgmPlayer.Status != BgmStatus.Paused)
                    {
                        _bgmPlayer.Pause();
                        bgmMusicState = false;
                    }
                }
            }

            // resumes background music
            public static void ResumeBackgroundMusic()
            {
                if (_bgmPlayer == null)
                {
                    return;
                }

                // A paused player continues from where it stopped, a stopped one starts again with
                // Play, and a playing one is left untouched.
                if (_bgmPlayer.Status == BgmStatus.Paused)
                {
                    _bgmPlayer.Resume();
                    bgmMusicState = true;
                }
                else if (_bgmPlayer.Status == BgmStatus.Stopped)
                {
                    _bgmPlayer.Play();
                    bgmMusicState = true;
                }
            }

            // sets loop properties for the background music
            public static void SetLoop()
            {
                if (_bgmPlayer != null)
                {
                    _bgmPlayer.Loop = true;
                    _bgmPlayer.LoopStart = loopStart;
                    // With loopEnd 0, a 90.0-second track gets LoopEnd 90.0, so playback repeats
                    // from LoopStart to the end of the track.
                    _bgmPlayer.LoopEnd = _bgmPlayer.Duration - loopEnd;
                }
            }

            // sets the background music volume
            public static void SetBackgroundMusicVolume(float volume)
            {
                if (_bgmPlayer != null)
                {
                    // Changes only the current player; a later PlayBackgroundMusic call starts a
                    // fresh player at its default volume.
                    _bgmPlayer.Volume = volume;
                }
            }

            public static void StopBackgroundMusic()
            {
                if (_bgmPlayer != null)
                {
                    // The flag is cleared only when a stop actually happens; a player already
                    // stopped leaves bgmMusicState unchanged.
                    if (_bgmPlayer.Status != BgmStatus.Stopped)
                    {
                        _bgmPlayer.Stop();
                        bgmMusicState = false;
                    }
                }
            }

#endregion
        }
    }
