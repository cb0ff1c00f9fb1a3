/*
 * Base scene whose constructor sizes the camera to the design resolution's width and centres it on
 * its midpoint.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;

namespace NorlaTix
{
	public class TALLEVIAScene : Scene
	{
		public TALLEVIAScene ()
		{
			this.Camera2D.SetViewFromWidthAndCenter(TALLEVIAConfig.DESIGN_RESOLUTION.X, TALLEVIAConfig.DESIGN_RESOLUTION / 2.0f);
		}

		public override void OnEnter()
		{
			base.OnEnter();
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}
}
