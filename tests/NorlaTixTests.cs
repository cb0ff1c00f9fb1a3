/*
 * Exercises the NorlaTix helpers, one area per test: sprite-sheet frames with the texture and font
 * caches, frame animations, sound effects, background-music slots and the offset-based settings
 * store. These caches are static and shared. Several tests therefore empty what they use first,
 * then put back or remove any entry they alter. Tests that run actions or audio call
 * Engine.Initialize first so that a Director exists.
 */
using System;
using System.Linq;
using System.Text;
using NorlaTix;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Xunit;

namespace Man20s.Tests
{
    public class NorlaTixTests
    {
        [Fact]
        public void SpriteSheetFramesComeFromTheXmlOnce()
        {
            // the sheet's image is already cached before its frames are added
            FrameCache.frame_Spritesheet = null;
            TextureCache.AddImage("texture.png");
            FrameCache.AddSpriteFramesWithFile("texture", PixelFormat.Rgba);
            // initialpage.jpg: x 0, y 544 from the top, 960x544 in a 1920x1120 sheet
            TRS page = FrameCache.frame_TRS["initialpage.jpg"];
            // UV origin is at the bottom, so T.y is (1120 - 544 - 544) / 1120 = 32 / 1120: the
            // frame's top-down y plus its height, subtracted from the sheet height. S is 960 /
            // 1920 = 0.5 by 544 / 1120.
            Assert.Equal(new Vector2(0.5f, 544f / 1120f), page.S);
            Assert.Equal(new Vector2(0, 32f / 1120f), page.T);
            ImageRect rect = FrameCache.frame_ImageRect["initialpage.jpg"];
            Assert.Equal((0, 544, 960, 544), (rect.X, rect.Y, rect.Width, rect.Height));
            // The quad is the UV size times the sheet size, 0.5 * 1920 = 960. It is compared to
            // three decimals because the float product can be inexact.
            Vector2 size = TextureCache.CreateWithSpriteFrameName("initialpage.jpg").Quad.S;
            Assert.Equal(960f, size.X, 3);
            Assert.Equal(544f, size.Y, 3);
            // An unknown frame name gives null, not an exception.
            Assert.Null(TextureCache.CreateWithSpriteFrameName("nothing.png"));

            FrameCache.frame_TRS["initialpage.jpg"] = TRS.Quad0_1;
            // A second load of the same sheet does not rewrite its frames, so the altered entry
            // survives. The original is put back afterwards because the cache is static and other
            // tests read it.
            FrameCache.AddSpriteFramesWithFile("texture", PixelFormat.Rgba);
            Assert.Equal(TRS.Quad0_1, FrameCache.frame_TRS["initialpage.jpg"]);
            FrameCache.frame_TRS["initialpage.jpg"] = page;
        }

        [Fact]
        public void TextureStoreCachesOnceAndDisposesByName()
        {
            FrameCache.AddSpriteFramesWithFile("texture", PixelFormat.Rgba);
            // Images are cached by file name, so a second AddImage returns the same TextureInfo.
            TextureInfo stone = TextureCache.AddImage("stone.png");
            Assert.Same(stone, TextureCache.AddImage("stone.png"));
            // Create uses the whole image, 15 by 11 pixels.
            Assert.Equal(new Vector2(15, 11), TextureCache.Create("stone.png").Quad.S);
            // PxToUV turns a 3 by 11 pixel region into a TRS. Once it is stored under the image's
            // name, GetTexture, CreateWithTexture and InitWithTexture all use it, giving a quad of
            // 3/15 * 15 = 3 by 11.
            TRS frame = TextureCache.PxToUV(stone, 0, 0, 3, 11);
            FrameCache.frame_TRS["stone.png"] = frame;
            Assert.Equal(frame, TextureCache.GetTexture("stone.png"));
            foreach (SpriteUV sprite in new[] { TextureCache.CreateWithTexture("stone.png"), TextureCache.InitWithTexture("stone.png") })
            {
                Assert.Equal(frame, sprite.UV);
                Assert.Equal(new Vector2(3, 11), sprite.Quad.S);
            }
            FrameCache.frame_TRS.Remove("stone.png");

            TextureCache.RemoveCachedTexture("stone.png");
            // After removal, a tiled precache makes a new TextureInfo; a second precache of a
            // cached name keeps the existing one.
            TextureCache.PrecacheTiledTexture("stone.png", 1, 1, 15, 11);
            TextureInfo tiled = TextureCache.dict_TextureInfos["stone.png"];
            Assert.NotSame(stone, tiled);
            TextureCache.PrecacheTiledTexture("stone.png", 1, 1, 15, 11);
            Assert.Same(tiled, TextureCache.dict_TextureInfos["stone.png"]);

            TextureCache.dict_TextureInfos["loading.png"] = stone;
            // DisposeAllTextures without an argument spares the entry named loading.png,
            // DisposeLoadingTextures removes only that entry, and DisposeAllTextures(true) clears
            // everything.
            TextureCache.DisposeAllTextures();
            Assert.Equal(new[] { "loading.png" }, TextureCache.dict_TextureInfos.Keys);
            TextureCache.AddImage("stone.png");
            TextureCache.DisposeLoadingTextures();
            Assert.Equal(new[] { "stone.png" }, TextureCache.dict_TextureInfos.Keys);
            TextureCache.dict_TextureInfos["loading.png"] = stone;
            TextureCache.DisposeAllTextures(true);
            Assert.Empty(TextureCache.dict_TextureInfos);

            // Font maps are cached per name until RemoveCachedFontMap, after which a new one is
            // built.
            FontMap font = TextureCache.GetFontMap("hemihead.ttf");
            Assert.Same(font, TextureCache.GetFontMap("hemihead.ttf"));
            TextureCache.RemoveCachedFontMap("hemihead.ttf");
            Assert.NotSame(font, TextureCache.GetFontMap("hemihead.ttf"));
        }

        [Fact]
        public void AnimationShowsEachFrameInTurnThenStopsOrWraps()
        {
            Engine.Initialize();
            FrameCache.AddSpriteFramesWithFile("explode", PixelFormat.Rgba);
            // The frame range is inclusive, explode0 to explode3; adding the same animation name
            // again keeps the first list.
            AnimationCache.AddAnimation("explode", "fourFrames", 0, 3);
            AnimationCache.AddAnimation("explode", "fourFrames", 4, 5);
            TRS[] frames = AnimationCache.dict_AnimationCache["fourFrames"];
            Assert.Equal(Enumerable.Range(0, 4).Select(i => FrameCache.frame_TRS["explode" + i + ".png"]), frames);

            // a frame each 1.7 steps of 1/60 s
            float seconds = 4 * 1.7f / 60;
            // 4 * 1.7 / 60 s gives each of the four frames 1.7 steps.
            var once = new Animation("fourFrames", seconds);
            var restoring = new Animation("fourFrames", seconds);
            restoring.RestoreOriginalFrame(true);
            var looping = new Animation("fourFrames", seconds, true);
            SpriteUV[] sprites = { TextureCache.CreateWithSpriteFrameName("explode9.png"), TextureCache.CreateWithSpriteFrameName("explode9.png"), TextureCache.CreateWithSpriteFrameName("explode9.png") };
            sprites[0].RunAction(once);
            sprites[1].RunAction(restoring);
            sprites[2].RunAction(looping);
            // Running the action shows the first frame at once, replacing the sprite's own
            // explode9 frame.
            Assert.Equal(frames[0], sprites[0].UV);
            // After k steps of 1/60 s the frame number, counted from 1, is floor(k / 1.7) + 1: k =
            // 2 gives 1.18 and frame 2, k = 3 gives 1.76 and still 2, and k = 6 gives 3.53 and
            // frame 4.
            foreach (int expected in new[] { 1, 2, 2, 3, 3, 4 })
            {
                Engine.Step();
                Assert.Equal(expected, once.GetCurrentFrameNum());
                Assert.Equal(frames[expected - 1], sprites[0].UV);
            }

            // After nine steps the single-run animation holds its last frame and the restoring one
            // is back at frames[0]. The looping one is at 9 / 1.7 = 5.29, frame index 5 mod 4 = 1,
            // reported as number 2.
            Engine.Step();
            Engine.Step();
            Engine.Step();
            Assert.Equal(4, once.GetCurrentFrameNum());
            Assert.Equal(frames[3], sprites[0].UV);
            Assert.Equal(frames[0], sprites[1].UV);
            Assert.Equal(2, looping.GetCurrentFrameNum());
            Assert.Equal(frames[1], sprites[2].UV);
        }

        [Fact]
        public void EffectsLoadOncePlayAndReachTheirPlayers()
        {
            Engine.Initialize();
            // Effects are static, so unloading first starts from an empty set.
            AudioCache.UnloadEffects();
            AudioCache.SetEffectsDirectory("/Application/Resources/Audio/Effects/");
            AudioCache.PreLoadEffect("bonus.wav");
            SoundPlayer bonus = AudioCache._soundEffects["bonus.wav"];
            // Preloading a loaded name keeps the same SoundPlayer, and preloading does not start
            // playback.
            AudioCache.PreLoadEffect("bonus.wav");
            Assert.Same(bonus, AudioCache._soundEffects["bonus.wav"]);
            Assert.False(AudioCache.IsEffectPlaying("bonus.wav"));

            // PlayEffect loads a name not yet loaded, here explosion3.wav, and true makes it loop.
            AudioCache.PlayEffect("explosion3.wav", true);
            SoundPlayer explosion = AudioCache._soundEffects["explosion3.wav"];
            Assert.True(explosion.Loop && AudioCache.IsEffectPlaying("explosion3.wav"));
            // Turning looping off also stops the effect, while LoopEffects sets looping on every
            // loaded effect.
            AudioCache.LoopEffect("explosion3.wav", false);
            Assert.False(explosion.Loop || AudioCache.IsEffectPlaying("explosion3.wav"));
            AudioCache.LoopEffects();
            Assert.True(bonus.Loop && explosion.Loop);

            // The one-float overload sets the playback rate; the two-float overload sets rate,
            // then volume.
            AudioCache.PlayEffect("bonus.wav", 1.5f);
            Assert.Equal(1.5f, bonus.PlaybackRate);
            Assert.True(AudioCache.IsEffectPlaying("bonus.wav"));
            AudioCache.PlayEffect("bonus.wav", 0.8f, 0.3f);
            Assert.Equal((0.8f, 0.3f), (bonus.PlaybackRate, bonus.Volume));
            // Both random-pitch calls put the rate inside the given bounds.
            AudioCache.PlayEffectWithRandomPitch("bonus.wav", 2f, 3f);
            Assert.InRange(bonus.PlaybackRate, 2f, 3f);
            AudioCache.SetEffectWithRandomPitch("explosion3.wav", 4f, 5f);
            Assert.InRange(explosion.PlaybackRate, 4f, 5f);
            // Escalating pitch is 2^(step/12): step 1 gives 2^(1/12) = 1.059463 and step 5 gives
            // 2^(5/12) = 1.334839, while step 6 is back at 1.0.
            float[] steps = { 1.0f, 1.059463f, 1.122462f, 1.189207f, 1.259921f, 1.334839f, 1.0f };
            for (int step = 0; step < steps.Length; step++)
            {
                AudioCache.PlayEffectWithEscalatingPitch("bonus.wav", step);
                Assert.Equal(steps[step], bonus.PlaybackRate);
            }

            AudioCache.SetEffectVolume("explosion3.wav", 0.2f);
            Assert.Equal(0.2f, explosion.Volume);
            // SetEffectsVolume writes every loaded effect and sfxVolume, overriding the single
            // volume just set.
            AudioCache.SetEffectsVolume(0.7f);
            Assert.Equal((0.7f, 0.7f, 0.7f), (bonus.Volume, explosion.Volume, AudioCache.sfxVolume));

            AudioCache.PlayEffect("explosion3.wav");
            // StopEffect stops one effect and clears its loop while others keep playing, and
            // StopAllEffects does the same for all of them.
            AudioCache.StopEffect("bonus.wav");
            Assert.False(bonus.Loop || AudioCache.IsEffectPlaying("bonus.wav"));
            Assert.True(AudioCache.IsEffectPlaying("explosion3.wav"));
            AudioCache.StopAllEffects();
            Assert.False(explosion.Loop || AudioCache.IsEffectPlaying("explosion3.wav"));
            AudioCache.UnloadEffects();
            Assert.Empty(AudioCache._soundEffects);
            Assert.True(AudioCache.IsEffectPlaying("bonus.wav"));
        }

        [Fact]
        public void MusicFillsSlotsPlaysAndFollowsPauseResumeAndStop()
        {
            Engine.Initialize();
            // Slots are static, and emptying them first makes the first preload take slot 0.
            AudioCache.UnloadBackgroundMusic();
            AudioCache.SetMusicDirectory("/Application/Resources/Audio/Music/");
            // The same name preloaded twice takes two slots, 0 and 1, since the plays below use
            // slot 0; slot 2 stays empty.
            AudioCache.PreLoadBackgroundMusic("game_background.mp3");
            AudioCache.PreLoadBackgroundMusic("game_background.mp3");
            Assert.NotNull(AudioCache.BgmFiles[1]);
            Assert.Null(AudioCache.BgmFiles[2]);

            AudioCache.PlayBackgroundMusic(AudioCache.BgmFiles[0]);
            BgmPlayer plain = AudioCache._bgmPlayer;
            Assert.True(plain.Status == BgmStatus.Playing && !plain.Loop && AudioCache.IsBackgroundMusicPlaying());
            // Playing another track stops the previous player and makes a new one; a looping track
            // loops from 0.0512 to its full duration.
            AudioCache.PlayBackgroundMusic(AudioCache.BgmFiles[1], true);
            BgmPlayer looping = AudioCache._bgmPlayer;
            Assert.Equal(BgmStatus.Stopped, plain.Status);
            Assert.True(looping.Loop && looping.Duration > 0);
            Assert.Equal((0.0512, looping.Duration), (looping.LoopStart, looping.LoopEnd));
            AudioCache.PlayBackgroundMusic(AudioCache.BgmFiles[0], 0.25f);
            Assert.NotSame(looping, AudioCache._bgmPlayer);
            Assert.Equal(0.25f, AudioCache._bgmPlayer.Volume);
            for (int i = 0; i < 10; i++)
            {
                AudioCache.PlayRandomBackgroundMusic();
                Assert.Equal(BgmStatus.Playing, AudioCache._bgmPlayer.Status);
            }

            // Pause and stop both report not playing, and resume restarts playback from either
            // Paused or Stopped.
            AudioCache.PauseBackgroundMusic();
            Assert.Equal(BgmStatus.Paused, AudioCache._bgmPlayer.Status);
            Assert.False(AudioCache.IsBackgroundMusicPlaying());
            AudioCache.ResumeBackgroundMusic();
            Assert.Equal(BgmStatus.Playing, AudioCache._bgmPlayer.Status);
            Assert.True(AudioCache.IsBackgroundMusicPlaying());
            AudioCache.StopBackgroundMusic();
            Assert.Equal(BgmStatus.Stopped, AudioCache._bgmPlayer.Status);
            Assert.False(AudioCache.IsBackgroundMusicPlaying());
            AudioCache.ResumeBackgroundMusic();
            Assert.Equal(BgmStatus.Playing, AudioCache._bgmPlayer.Status);
            Assert.True(AudioCache.IsBackgroundMusicPlaying());
            AudioCache.SetBackgroundMusicVolume(0.6f);
            Assert.Equal(0.6f, AudioCache._bgmPlayer.Volume);

            AudioCache.UnloadBackgroundMusic();
            Assert.All(AudioCache.BgmFiles, Assert.Null);
            Assert.False(AudioCache.IsBackgroundMusicPlaying());
        }

        [Fact]
        public void UserDefaultKeepsValuesAtTheirOffsetsAndFlushesThem()
        {
            UserDefault.SetIntegerForKey(UserDefault.MYINT, 123456);
            UserDefault.SetFloatForKey(UserDefault.MYFLOAT, 2.5f);
            // False is written and then overwritten with true, which checks that a set replaces
            // the byte.
            UserDefault.SetBoolForKey(UserDefault.MYBOOL, false);
            Assert.False(UserDefault.GetBoolForKey(UserDefault.MYBOOL));
            UserDefault.SetBoolForKey(UserDefault.MYBOOL, true);
            // An empty string round-trips as empty, and the longer string written after it
            // replaces it.
            UserDefault.SetStringForKey(UserDefault.MYSTRING, UserDefault.MYSTRINGLENGTH, "");
            Assert.Equal("", UserDefault.GetStringForKey(UserDefault.MYSTRING, UserDefault.MYSTRINGLENGTH));
            UserDefault.SetStringForKey(UserDefault.MYSTRING, UserDefault.MYSTRINGLENGTH, "Man20s");
            Assert.Equal(123456, UserDefault.GetIntegerForKey(UserDefault.MYINT));
            Assert.Equal(2.5f, UserDefault.GetFloatForKey(UserDefault.MYFLOAT));
            Assert.True(UserDefault.GetBoolForKey(UserDefault.MYBOOL));
            Assert.Equal("Man20s", UserDefault.GetStringForKey(UserDefault.MYSTRING, UserDefault.MYSTRINGLENGTH));

            // Flush writes the block to PersistentMemory, so reading it back shows the raw layout.
            // The int and float sit at their offsets as BitConverter reads them, and true is byte
            // 1. The string is a character count of 6 at MYSTRINGLENGTH plus 12 UTF-16 bytes at
            // MYSTRING.
            UserDefault.Flush();
            byte[] saved = PersistentMemory.Read();
            Assert.Equal(123456, BitConverter.ToInt32(saved, UserDefault.MYINT));
            Assert.Equal(2.5f, BitConverter.ToSingle(saved, UserDefault.MYFLOAT));
            Assert.Equal(1, saved[UserDefault.MYBOOL]);
            Assert.Equal(6, BitConverter.ToInt32(saved, UserDefault.MYSTRINGLENGTH));
            Assert.Equal("Man20s", Encoding.Unicode.GetString(saved, UserDefault.MYSTRING, 12));
        }
    }
}
