// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.HighLevel.UI, the calls the game makes.
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.UI
{
    public static class UISystem
    {
        public static void Initialize(GraphicsContext graphics)
        {
        }
    }

    public class UIFont
    {
        private readonly Font font;

        public UIFont(string filename, float size, FontStyle style)
        {
            font = new Font(filename, (int)size, style);
        }

        public Font GetFont()
        {
            return font;
        }
    }
}
