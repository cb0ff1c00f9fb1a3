/*
 * Plays a GameScene through Engine's stepped frames and checks the round's rules: starting, plane
 * movement and bounds, stone aiming and respawn, background scrolling, the hit, the game-over
 * page, restart and the timer text. Each test starts a fresh scene, sets a pad state per Step and
 * sometimes moves sprites by hand to force a case. Children are read by index through Engine's
 * helpers, so the tests depend on the order in which the scene adds them.
 */
using System.Collections.Generic;
using System.Threading;
using NorlaTix;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace Man20s.Tests
{
    public class GameTests
    {
        [Fact]
        public void AButtonStartsTheRound()
        {
            GameScene scene = Engine.StartScene();
            Engine.Step();
            Assert.Equal(GameScene.GameState.Init, scene.gameState);

            // Cross starts the round with 38 stones, the timer label shown and child 3, unnamed in
            // Engine's helpers, hidden.
            Engine.Step(GamePadButtons.Cross);
            Assert.Equal(GameScene.GameState.Gaming, scene.gameState);
            Assert.Equal(38, scene.Stones().Count);
            Assert.True(scene.TimeLabel().Visible);
            Assert.False(scene.Children[3].Visible);
        }

        [Fact]
        public void PadAndSticksFlyThePlaneInsideTheScreen()
        {
            GameScene scene = Engine.StartRound();
            SpriteUV plane = scene.Plane();
            // From (480, 272) the plane moves 3.5 per axis per frame, and Up raises Y.
            Engine.Step(GamePadButtons.Right | GamePadButtons.Up);
            Assert.Equal(new Vector2(483.5f, 275.5f), plane.Position);
            // The left stick's Y runs opposite to the pad, so (-1, 1) returns the plane to (480,
            // 272); the right stick at (1, -1) moves it as Right|Up does.
            Engine.Step(0, leftX: -1, leftY: 1);
            Assert.Equal(new Vector2(480, 272), plane.Position);
            Engine.Step(0, rightX: 1, rightY: -1);
            Assert.Equal(new Vector2(483.5f, 275.5f), plane.Position);

            // the stones wait at the top middle, away from the corners
            scene.Stones().ForEach(stone => stone.Position = new Vector2(480, -150));
            // Clamping: 10 - 3.5 = 6.5 and 26 - 3.5 = 22.5 rise to the bounds 8 and 24, and at the
            // far corner 953.5 and 521.5 drop to 952 and 520.
            plane.Position = new Vector2(10, 26);
            Engine.Step(GamePadButtons.Left | GamePadButtons.Down);
            Assert.Equal(new Vector2(8, 24), plane.Position);
            plane.Position = new Vector2(950, 518);
            Engine.Step(GamePadButtons.Right | GamePadButtons.Up);
            Assert.Equal(new Vector2(952, 520), plane.Position);
        }

        [Fact]
        public void StonesFlyAtThePlaneAndComeBackInGreaterNumbersOrFaster()
        {
            GameScene scene = Engine.StartRound();
            List<StoneSprite> stones = scene.Stones();
            Vector2 start = stones[0].Position;
            Assert.Equal(Vector2.Zero, stones[0].Velocity);
            Engine.Step();
            // Stones aim at the plane at speed 13 over a fixed 1800 and move in the same step: a
            // plane 900 to the right gives 900 / 1800 * 13 = 6.5 per frame.
            Vector2 aim = (scene.Plane().Position - start) / 1800f * 13f;
            Assert.Equal(aim, stones[0].Velocity);
            Assert.Equal(start + aim, stones[0].Position);

            // the even stones are handled every second frame: two of them exit, which adds a stone
            Engine.Step();
            stones[0].Position = new Vector2(-250, 300);
            stones[2].Position = new Vector2(-250, 200);
            Engine.Step();
            Assert.True(stones[0].Velocity.X > 0 && stones[2].Velocity.X > 0);
            // Two exits in one frame add a single stone, the last in the list, at (0, 200).
            Assert.Equal(39, scene.Stones().Count);
            Assert.Equal(new Vector2(0, 200), scene.Stones()[38].Position);

            for (int frame = 0; frame < 12; frame++)
            {
                // Sending every stone off-screen each frame grows the count to 130 within twelve
                // frames and raises the speed.
                scene.Stones().ForEach(stone => stone.Position = new Vector2(-250, 272));
                Engine.Step();
            }
            Assert.Equal(130, scene.Stones().Count);
            Assert.True(scene.currentStoneSpeed > 13f);
        }

        [Fact]
        public void BackgroundScrollsLeftAndWrapsBehindTheOtherCopy()
        {
            GameScene scene = Engine.StartRound();
            Engine.Step();
            // Compared to three decimals because float sums of 0.3 are inexact; the copies scroll
            // 0.3 left per frame and stay 1920 apart.
            Assert.Equal(-0.3f, scene.Background1().Position.X, 3);
            Assert.Equal(1919.7f, scene.Background2().Position.X, 3);

            // -1919.9 - 0.3 = -1920.2 passes -1920, so this copy jumps to 1920 right of the other,
            // and likewise below with the roles swapped.
            scene.Background1().Position = new Vector2(-1919.9f, 0);
            Engine.Step();
            Assert.Equal(scene.Background2().Position.X + 1920f, scene.Background1().Position.X);
            scene.Background2().Position = new Vector2(-1919.9f, 0);
            Engine.Step();
            Assert.Equal(scene.Background1().Position.X + 1920f, scene.Background2().Position.X);
        }

        [Fact]
        public void AStoneOnThePlaneEndsTheRoundAndAButtonStartsTheNext()
        {
            GameScene scene = Engine.StartRound();
            SpriteUV plane = scene.Plane();
            Engine.Step();
            scene.Stones()[0].Position = plane.Position;
            Engine.Step();
            Assert.Equal(GameScene.GameState.Dead, scene.gameState);
            Assert.False(plane.Visible);
            Assert.True(scene.Explosion().Visible);
            Assert.Equal(plane.Position, scene.Explosion().Position);
            Assert.True(AudioCache.IsEffectPlaying("explosion3.wav"));
            // Kept to show that the timer stops at the hit.
            string time = scene.TimeLabel().Text;

            // 65 steps after the hit the state is still Dead on a later animation frame, and two
            // more steps reach GameOver.
            for (int frame = 0; frame < 65; frame++)
            {
                Engine.Step();
            }
            Assert.Equal(GameScene.GameState.Dead, scene.gameState);
            Assert.NotEqual(FrameCache.frame_TRS["explode0.png"], scene.Explosion().UV);
            Assert.Equal(time, scene.TimeLabel().Text);
            Engine.Step();
            Engine.Step();
            Assert.Equal(GameScene.GameState.GameOver, scene.gameState);
            Node page = scene.GameOverPage();
            Assert.True(page.Visible);
            Assert.Equal(time, ((Label)page.Children[1]).Text);
            // Child 1 repeats the frozen time, and child 2 reads 38.
            Assert.Equal("38", ((Label)page.Children[2]).Text);
            Assert.Empty(scene.Stones());

            scene.currentStoneSpeed = 20;
            plane.Position = new Vector2(100, 100);
            // A direction alone does not restart the round; Cross does, and it resets every value
            // changed above.
            Engine.Step(GamePadButtons.Left);
            Assert.Equal(GameScene.GameState.GameOver, scene.gameState);
            Engine.Step(GamePadButtons.Cross);
            Assert.Equal(GameScene.GameState.Gaming, scene.gameState);
            Assert.Equal(13f, scene.currentStoneSpeed);
            Assert.Equal(new Vector2(480, 272), plane.Position);
            Assert.Equal(38, scene.Stones().Count);
            Assert.Equal(0f, scene.Background1().Position.X);
            Assert.Equal(1920f, scene.Background2().Position.X);
            Assert.False(page.Visible);
        }

        [Fact]
        public void TimerLabelReadsSecondsAndTwoDigitHundredths()
        {
            GameScene scene = Engine.StartRound();
            Engine.Step();
            // Seconds, a dot, two hundredths digits and s; one step after a one-second sleep reads
            // 1.xx, so the timer follows wall-clock time.
            Assert.Matches(@"^0\.\d\ds$", scene.TimeLabel().Text);
            Thread.Sleep(1000);
            Engine.Step();
            Assert.Matches(@"^1\.\d\ds$", scene.TimeLabel().Text);
        }
    }
}
