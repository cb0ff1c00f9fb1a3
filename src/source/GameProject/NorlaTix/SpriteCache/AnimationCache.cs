/*
 * Builds named animations as ordered arrays of frame UV rectangles copied from FrameCache, which
 * Animation later looks up by name.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace NorlaTix
{
    public static class AnimationCache
    {
        public static Dictionary<string,TRS[]> dict_AnimationCache = new Dictionary<string, TRS[]>();

        public static void AddAnimation(string frameName, string animationName, int startFrame, int endFrame)
        {
            if (!dict_AnimationCache.ContainsKey(animationName))
            {
                List<TRS> frames = new List<TRS>();

                // Frame keys are frameName + i + ".png", so "walk" with 1 to 3 reads walk1.png,
                // walk2.png and walk3.png; each must already be in FrameCache.frame_TRS, and an
                // existing animationName is never rebuilt.
                for (int i = startFrame; i <= endFrame; i++)
                {
                    frames.Add(FrameCache.frame_TRS[frameName + i + ".png"]);
                }
                dict_AnimationCache[animationName] = frames.ToArray();
            }
        }
    }
}
