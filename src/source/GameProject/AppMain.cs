/*
 * Starts the game: sets up the 2D Director on a new graphics context, sets the clear colour,
 * starts the UI system on the Director's context, then runs a GameScene.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Man20s {
	public class AppMain {
		public static void Main(string[] args) {
			var gc = new GraphicsContext ();
            uint InWidth = 500;
            uint InHeight = 400;
            Director.Initialize (InWidth, InHeight, gc);
			System.Console.WriteLine (@"[TALLEVIA] PlayStation Mobile / Cocos2DX Support Project");
			Director.Instance.GL.Context.SetClearColor (new Vector4 (255, 255, 255, 1.0f));
			// Needs the context created by Director.Initialize, so it must come after that call.
			UISystem.Initialize (Director.Instance.GL.Context);
            Director.Instance.RunWithScene (new GameScene(), false);
		}
	}
}
