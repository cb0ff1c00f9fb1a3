using System.Collections.Generic;
using System.Linq;
using NorlaTix;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

// the engine and the caches are static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Man20s.Tests
{
    // Sets up as AppMain does and steps the stand-in's frames with a pad state.
    internal static class Engine
    {
        public static void Initialize()
        {
            Director.Initialize(500, 400, new GraphicsContext());
            UISystem.Initialize(Director.Instance.GL.Context);
        }

        // a new scene takes the next music slot, so the slots are emptied first
        public static GameScene StartScene()
        {
            Initialize();
            AudioCache.UnloadBackgroundMusic();
            AudioCache.StopAllEffects();
            var scene = new GameScene();
            Director.Instance.RunWithScene(scene, true);
            // One frame with no button, so the scene stays in Init on its start page.
            Step();
            return scene;
        }

        public static GameScene StartRound()
        {
            GameScene scene = StartScene();
            // Cross leaves Init and lays out the 38 stones.
            Step(GamePadButtons.Cross);
            return scene;
        }

        public static void Step(GamePadButtons buttons = 0, float leftX = 0, float leftY = 0, float rightX = 0, float rightY = 0)
        {
            // The pad state is set before the frame, so the scene's Update reads it in that same
            // frame.
            GamePad.SetData(buttons, leftX, leftY, rightX, rightY);
            Director.Instance.Update();
        }

        // the scene's children in the order GameScene.OnEnter adds them
        public static SpriteUV Background1(this GameScene scene) => (SpriteUV)scene.Children[0];
        public static SpriteUV Background2(this GameScene scene) => (SpriteUV)scene.Children[1];
        public static SpriteUV Plane(this GameScene scene) => (SpriteUV)scene.Children[2];
        /// <summary>
        /// Its children: 0 the page image, 1 the time label, 2 the stone count.
        /// </summary>
        public static Node GameOverPage(this GameScene scene) => scene.Children[4];
        public static SpriteUV Explosion(this GameScene scene) => (SpriteUV)scene.Children[5];
        public static Label TimeLabel(this GameScene scene) => (Label)scene.Children[6];
        /// <summary>
        /// Child 7 is the stone SpriteList, which initStoneList adds after the others; new stones
        /// are appended to it as to stoneSpriteList.
        /// </summary>
        public static List<StoneSprite> Stones(this GameScene scene) => scene.Children[7].Children.Cast<StoneSprite>().ToList();
    }
}
