/*
 * Moves a stone by its Velocity once per scheduled update, ignoring dt, so speed is per frame; the
 * constructor registers it with the scheduler.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;


namespace Man20s
{
	//石头：GameScene只设置速度，石头每帧按速度自己移动
	public class StoneSprite:SpriteUV
	{
		public Vector2 Velocity = Vector2.Zero;
		public float stoneRadius = 5.5f;//画成15x11，取高度的一半
		
		public StoneSprite () : base()
		{
			Scheduler.Instance.ScheduleUpdateForTarget(this, 0, false);
		}
		
		public override void Update (float dt)
		{
			Position+=Velocity;
		}
	}
}
