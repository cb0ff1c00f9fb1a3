using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Collections.Generic;
namespace NorlaTix
{
    /// <summary>
    /// Texture keys are file names relative to TEXTURE_PATH, with the extension included.
    /// </summary>
    public static class TextureCache
    {   // REFERENCE
        // +-----> tx (texture width)
        // |
        // v ty (texture height)
        #region Variables

        public static Dictionary<string, TextureInfo> dict_TextureInfos = new Dictionary<string, TextureInfo>();       // stores textures...
        public static Dictionary<string, FontMap> dict_Fonts = new Dictionary<string, FontMap>();                     // stores fonts...
        public static string TEXTURE_PATH = @"/Application/Resources/Textures/";
        public static string FONT_PATH = @"/Application/Resources/Fonts/";
        public static TextureFilterMode DefaultTextureFilterMode = TextureFilterMode.Linear;

        #endregion

        #region Texture Functions

        // Deletes a texture from memory based on filename
        public static void RemoveCachedTexture(string filename)
        {
            if (dict_TextureInfos.ContainsKey(filename))
            {
                Console.WriteLine("[TALLEVIA] Disposing of Sprite: " + filename);
                // Frame entries in FrameCache still point at this key, and
                // CreateWithSpriteFrameName reloads the sheet through AddImage if it is asked for
                // again.
                dict_TextureInfos[filename].Dispose();
                dict_TextureInfos.Remove(filename);
            }
        }

        // Deletes all textures from memory, loading textures only if requested
        public static void DisposeAllTextures(bool removeLoading = false)
        {
            // Keys are collected first, because removing entries while enumerating the dictionary
            // throws InvalidOperationException.
            List<string> keys = new List<string>();

            foreach (var textures in dict_TextureInfos)
            {
                if (!removeLoading)
                {
                    // Textures whose keys start with "loading" survive unless removeLoading is
                    // true.
                    if (!textures.Key.StartsWith("loading"))
                    {
                        keys.Add(textures.Key);
                    }
                }
                else
                {
                    keys.Add(textures.Key);
                }
                
            }

            foreach (var filename in keys)
            {
                RemoveCachedTexture(filename);
                Console.WriteLine("[TALLEVIA] Disposing of Texture: " + filename);
            }
        }

        public static void DisposeLoadingTextures()
        {
            List<string> keys = new List<string>();

            foreach (var textures in dict_TextureInfos)
            {
                if (textures.Key.StartsWith("loading"))
                {
                    keys.Add(textures.Key);
                }
            }

            foreach (var filename in keys)
            {
                RemoveCachedTexture(filename);
                Console.WriteLine("[TALLEVIA] Disposing of Texture: " + filename);
            }
        }


        // Preload a full sized (not sliced into regions) image, precache into memory...
        public static void PrecacheTiledTexture(string filename, int x, int y, int widthPX, int heightPX)
        {
            if (!dict_TextureInfos.ContainsKey(filename))
            {
                // Loaded as Rgba4444, unlike AddImage, which uses the default format.
                Texture2D texture2D = new Texture2D(TEXTURE_PATH + filename, false, PixelFormat.Rgba4444);

                float texWidth = texture2D.Width;
                float texHeight = texture2D.Height;

                TRS trs = TRS.Quad0_1;
                // S is the fraction of the texture covered, e.g. 256 px of a 512 px wide texture
                // gives 0.5. T is zero, so the area starts at the UV origin.
                trs.S = new Vector2(widthPX / texWidth, heightPX / texHeight);
                trs.T = new Vector2(0);

                dict_TextureInfos[filename] = new TextureInfo(texture2D,
                                                              new Vector2i(x, y),
                                                              trs);
            }
        }

        // converts the dimensions to UV space for GPU
        public static TRS PxToUV(TextureInfo ti, int x, int y, int widthPx, int heightPx)
        {
            TRS trs = TRS.Quad0_1;

            float texWidth = ti.TextureSizef.X;
            float texHeight = ti.TextureSizef.Y;

            trs.S = new Vector2(widthPx / texWidth, heightPx / texHeight);
            // Atlas y runs downward from the top, while UV T runs upward, so y is flipped.
            // Example: a 1024×1024 sheet with a frame at 0,0 of 64×32 gives S = (0.0625, 0.03125)
            // and T = (0, 0.96875).
            trs.T = new Vector2(x / texWidth, (texHeight - (y + heightPx)) / texHeight);

            return trs;
        }

        // creates a sprite (for framecache) with specific texture
        public static SpriteUV CreateWithSpriteFrameName(string framename)
        {
            // check to see if frame exists...
            if (!FrameCache.frame_Spritesheet.ContainsKey(framename))
            {
                Console.WriteLine("[TALLEVIA] Frame '" + framename + "' doesn't exist in any Cached Spritesheets");
                // Callers get null for an unknown frame and must check for it.
                return null;
            }

            string textureLocation = FrameCache.frame_Spritesheet[framename]; // gets the spritesheet reference name...

            // cache the spritesheet if it doesn't exist in the dictionary
            if (!dict_TextureInfos.ContainsKey(textureLocation))
            {
                Console.WriteLine("[TALLEVIA] Cache Spritesheet '" + textureLocation + "'");
                AddImage(textureLocation);
            }

            TextureInfo textureInfo = dict_TextureInfos[textureLocation];        // gets texture reference sheet...
            SpriteUV sprite = new SpriteUV(textureInfo);                         // we have to create a SpriteUV b/c UV contains the TRS
            sprite.UV = FrameCache.frame_TRS[framename];
            // This scales UV back to pixels, e.g. 0.0625 × 1024 gives a quad 64 px wide.
            sprite.Quad.S = sprite.UV.S * sprite.TextureInfo.TextureSizef;       // sets the scale of the sprite based on texture size
            sprite.CenterSprite();
            return sprite;
        }

        // Preloads an image, caches it into memory...
        public static TextureInfo AddImage(string filename)
        {
            // look up filename if it exists...
            if (!dict_TextureInfos.ContainsKey(filename))
            {
                Console.WriteLine("[TALLEVIA] Cache Image '" + filename + "'");
                // Repeated calls return the same cached TextureInfo, so every sprite made from one
                // file shares one texture.
                Texture2D texture2D = new Texture2D(TEXTURE_PATH + filename, false);
                Console.WriteLine("[TALLEVIA] Cached Sprite: " + filename);
                dict_TextureInfos[filename] = new TextureInfo(texture2D);
            }
            return dict_TextureInfos[filename];
        }

        // Loads a texture from frame cache (TexturePacker)
        public static TRS GetTexture(string filename)
        {
            if (!FrameCache.frame_TRS.ContainsKey(filename))
            {
                Console.WriteLine("[TALLEVIA] Sprite Frame has not been Cached");
            }

            Console.WriteLine("[TALLEVIA] Set Cached Texture " + filename);
            return FrameCache.frame_TRS[filename];
        }

        // inits a sprite with a specific texture
        public static SpriteUV InitWithTexture(string texture)
        {
            SpriteUV sprite = new SpriteUV(AddImage(texture));
            // The texture name is used both as the file to load and as the FrameCache frame key,
            // so both must match.
            sprite.UV = FrameCache.frame_TRS[texture];
            sprite.Quad.S = sprite.UV.S * sprite.TextureInfo.TextureSizef;
            sprite.CenterSprite();
            return sprite;
        }

        // creates a sprite with a specific texture
        public static SpriteUV Create(string filename)
        {
            SpriteUV sprite = new SpriteUV(AddImage(filename));
            // UV is left at the SpriteUV default, so the quad size comes from the whole texture.
            sprite.Quad.S = sprite.UV.S * sprite.TextureInfo.TextureSizef;    // sets the scale of the sprite based on texture size
            sprite.CenterSprite();
            return sprite;
        }

        // creates a sprite with a specific texture
        public static SpriteUV CreateWithTexture(string texture)
        {
            SpriteUV sprite = new SpriteUV(AddImage(texture));
            sprite.UV = FrameCache.frame_TRS[texture];                   // get texture reference for sprite reference
            sprite.Quad.S = sprite.UV.S * sprite.TextureInfo.TextureSizef;    // sets the scale of the sprite based on texture size
            sprite.CenterSprite();
            return sprite;
        }

        #endregion

        #region Font maping functions ...

        public static void PrecacheFontMap(string filename)
        {
            // The first load of a filename is kept. Later calls return it unchanged.
            if (!dict_Fonts.ContainsKey(filename))
            {
                Font font = new Font(FONT_PATH + filename, 100, FontStyle.Regular);
                dict_Fonts[filename] = new FontMap(font, 512);
            }
        }

        public static FontMap GetFontMap(string filename)
        {
            PrecacheFontMap(filename);
            return dict_Fonts[filename];
        }

        public static void RemoveCachedFontMap(string filename)
        {
            if (dict_Fonts.ContainsKey(filename))
            {
                dict_Fonts[filename].Dispose();
                dict_Fonts.Remove(filename);
            }
        }


        #endregion
    }
}
