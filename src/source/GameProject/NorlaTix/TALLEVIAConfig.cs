using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Environment;

namespace NorlaTix
{
    // this class contains global variables used to make game production easier
    // or make it easier to perform a certain operation while keeping the code 
    // clean.
    public class TALLEVIAConfig
    {
        public TALLEVIAConfig()
        {
        }

        /// <summary>
        /// This field is declared before VIEW_SCALE on purpose, because static initializers run in
        /// textual order and VIEW_SCALE reads it.
        /// </summary>
        public static readonly Vector2 DESIGN_RESOLUTION = new Vector2(960.0f, 544.0f);
        /// <summary>
        /// Evaluated when this class is first used. It reads Director.Instance, so Director must be
        /// initialized first. A 480 px wide viewport gives 0.5.
        /// </summary>
        public static readonly float VIEW_SCALE = GetViewPortWidth() / DESIGN_RESOLUTION.X;

        // Get a random number
        public static Random RANDOM = new Random();

        // get the PSM's viewport width
        public static float GetViewPortWidth()
        {
            // This reads the current viewport every time it is called, so a changed viewport shows
            // up here but not in VIEW_SCALE.
            var viewport = Director.Instance.GL.Context.GetViewport();
            return viewport.Width;
        }

        // get the PSM's viewport height
        public static float GetViewPortHeight()
        {
            var viewport = Director.Instance.GL.Context.GetViewport();
            return viewport.Height;
        } 

        // Provides a MemoryDump to the console that contains a precise log of how much
        // memory is being used by the program.
        public static void MemoryDump()
        {
            SystemMemory.Dump();
        }
    }
}
