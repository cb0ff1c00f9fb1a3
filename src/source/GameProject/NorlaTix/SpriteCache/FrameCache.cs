using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace NorlaTix
{
    /// <summary>
    /// Three dictionaries keyed by frame name and filled together. They stay null until the first
    /// AddSpriteFramesWithFile call, so a lookup before that throws NullReferenceException.
    /// </summary>
    public static class FrameCache
    {
        //stores the texture in its sprite map
        public static Dictionary<string, TRS> frame_TRS;

        // the name of the spritesheet each frame in cache refers to
        public static Dictionary<string, string> frame_Spritesheet;

        // dictionary that links the spriteframe name with the texture2d
        public static Dictionary<string, ImageRect> frame_ImageRect;

        /// <summary>
        /// Adds the sprite frames with file.
        /// </summary>
        /// <param name='filename'>
        /// Filename of the spritesheet without the extension (.png).
        /// </param>
        public static void AddSpriteFramesWithFile(string filename, PixelFormat pxFormat)
        {
            string textureLocation = filename + ".png";

            // check dictionary to see if the frames of this texture already exist...
            if (frame_Spritesheet == null || !frame_Spritesheet.ContainsValue(textureLocation))
            {
                // The texture is cached before the XML is read, so the dict_TextureInfos lookup
                // below finds it.
                TextureCache.AddImage(textureLocation);
                // initialize collections if needed...
                if (frame_Spritesheet == null)
                {
                    frame_Spritesheet = new Dictionary<string, string>();
                    frame_TRS = new Dictionary<string, TRS>();
                    frame_ImageRect = new Dictionary<string, ImageRect>();
                }
                // check to see if it exists...
                if (frame_Spritesheet.ContainsValue(textureLocation))
                {
                    return;
                }
                // load TextureAtlas XML
                XDocument xmlContent = XDocument.Load(TextureCache.TEXTURE_PATH + filename + ".xml");

                // query compound objects
                var spriteDescriptions = from sprite in xmlContent.Root.Elements("sprite")
                                         select new
                                         {
                                             // Each sprite element needs n, x, y, w and h. A
                                             // missing attribute throws once the query runs in the
                                             // loop below, which is when the query is evaluated.
                                             frame_Name = sprite.Attribute("n").Value,
                                             frame_xPos = (int)sprite.Attribute("x"),
                                             frame_yPos = (int)sprite.Attribute("y"),
                                             frame_height = (int)sprite.Attribute("h"),
                                             frame_width = (int)sprite.Attribute("w")
                                         };

                TextureInfo ti = TextureCache.dict_TextureInfos[textureLocation];

                foreach (var sp in spriteDescriptions)
                {
                    Console.WriteLine("[TALLEVIA] Cached Sprite Frame: " + sp.frame_Name);

                    // Removing duplicates (if they exist), then
                    // Calculate TRS (texture pixel offset to normalized UV)...
                    if (frame_TRS.ContainsKey(sp.frame_Name))
                    {
                        // A frame name that appears in a later sheet replaces the earlier entry in
                        // all three dictionaries, so the last sheet loaded wins.
                        frame_TRS.Remove(sp.frame_Name);
                    }

                    frame_TRS.Add(sp.frame_Name, TextureCache.PxToUV(ti, sp.frame_xPos, sp.frame_yPos, sp.frame_width, sp.frame_height));

                    // Removing duplicates (if they exist), then
                    // Add information to Collections...
                    if (frame_Spritesheet.ContainsKey(sp.frame_Name))
                    {
                        frame_Spritesheet.Remove(sp.frame_Name);
                    }

                    frame_Spritesheet.Add(sp.frame_Name, textureLocation);

                    if (frame_ImageRect.ContainsKey(sp.frame_Name))
                    {
                        frame_ImageRect.Remove(sp.frame_Name);
                    }
                    // ImageRect keeps pixel coordinates, while frame_TRS holds the same rectangle
                    // in normalized UV.
                    frame_ImageRect.Add(sp.frame_Name, new ImageRect(sp.frame_xPos, sp.frame_yPos, sp.frame_width, sp.frame_height));
                }
            }
        }
    }
}
