using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace NorlaTix
{
    /// <summary>
    /// Flip-book action that steps a SpriteUV's UV through an animation registered in
    /// AnimationCache. frame is 1-based, so frames[frame - 1] is the frame on screen.
    /// </summary>
    public class Animation : ActionBase
    {
        // Private members
        private SpriteUV attached_sprite;
        private float counter;
        private float frame_time;
        private float speed;
        private bool looping;
        private bool restoreFrame;
        private int frame;
        private TRS[] frames;
        private Vector2 startPos;

        public Animation(string animationName, float seconds, bool looping = false)
        {
            this.looping = looping;
            // The name must already be registered with AnimationCache.AddAnimation, or this throws
            // KeyNotFoundException.
            frames = AnimationCache.dict_AnimationCache[animationName];
            // Every frame gets an equal share of the duration, e.g. 1 second over 10 frames gives
            // 0.1 s per frame.
            frame_time = seconds / frames.Length;
            Reset();
        }

        public void RestoreOriginalFrame(bool conditional)
        {
            restoreFrame = conditional;
        }

        public override void Run()
        {
            base.Run();
            // Target is only known once the action runs, so it is picked up here before Reset
            // shows the first frame.
            attached_sprite = Target as SpriteUV;
            Reset();
        }

        // Loops through each frame to create an animation
        public override void Update(float dt)
        {
            base.Update(dt);
            counter += dt;
            if (counter > frame_time)
            {
                // Subtracting instead of zeroing carries leftover time into the next frame. At
                // most one frame advances per Update, however large dt is.
                counter -= frame_time;     // update this frame's counter
                frame++;                  // move to the next frame in the animation

                // if 'frame' is greater than the TRS array size, start looping back to the beginning
                if (frame == frames.Length + 1)
                {
                    // IF the animation isn't said to loop, set to original frame
                    if (!looping)
                    {
                        // The clamp below still runs after Stop. frame is one past the end, so it
                        // becomes 1 with restoreFrame and the last frame otherwise.
                        Stop();                  // animation is not set to loop
                        if (restoreFrame && attached_sprite != null)
                        {
                            attached_sprite.UV = frames[0];
                        }
                    }
                    else
                    {
                        frame = 1;                  // set frame to first frame
                    }
                }

                if (attached_sprite != null)
                {
                    // keep the frame within the animation's range...
                    if (frame > frames.Length)
                    {
                        frame = restoreFrame ? 1 : frames.Length;
                    }

                    // update the sprite image frame
                    attached_sprite.UV = frames[frame - 1];
                    attached_sprite.CenterSprite();
                }
                else
                {
                    // The direct cast throws InvalidCastException if Target is not a SpriteUV.
                    if (Target != null)
                    {
                        attached_sprite = (SpriteUV)Target;
                        attached_sprite.CenterSprite();
                    }
                }


            }
        }

        /// <summary>
        /// 1-based, from 1 to frames.Length.
        /// </summary>
        public int GetCurrentFrameNum()
        {
            return frame;
        }

        public void SetSpeed(float speed)
        {
            this.speed = speed;
        }

        public void Reset()
        {
            counter = 0f;         // reset time counter for animation
            frame = 1;            // reset sprite back to the first frame...
            if (attached_sprite != null)
            {
                attached_sprite.UV = frames[0];
                attached_sprite.CenterSprite();
            }
            
        }
    }
}
