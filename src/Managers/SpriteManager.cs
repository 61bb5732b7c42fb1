using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Manages the obtaining of sprites based on the name of the sprite.  A convenience wrapper around Unity's Resources.Load
    /// </summary>
    public class SpriteManager : BaseSpriteManager
    {
        public Sprite Load(string spriteName, string extension = "")
        {
            return FindSpriteByName(spriteName, extension);
        }

        /// <summary>
        /// This method makes it easier to compute the normalize a sprite's resolution
        /// between any two given pixel per unit demention. The normalize will ensure the sprite
        /// looks the same however it might change the dimention of the sprite.
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="referencePixelsPerUnits"></param>
        /// <returns></returns>
        public static Vector2 SpriteSize(Sprite sprite, float referencePixelsPerUnits = 100)
        {
            // Rescales the pixel size to the reference density. For example, a 200 px wide sprite
            // at 50 pixels per unit with a reference of 100 gives 400.
            float spriteWidth = sprite.rect.width / sprite.pixelsPerUnit * referencePixelsPerUnits;
            float spriteHeight = sprite.rect.height / sprite.pixelsPerUnit * referencePixelsPerUnits;

            return new Vector2(spriteWidth, spriteHeight);    
        }

        public static float SpriteWidth(Sprite sprite, float referencePixelsPerUnits = 100)
        {
            return  sprite.rect.width / sprite.pixelsPerUnit * referencePixelsPerUnits;        
        }

        public static float SpriteHeight(Sprite sprite, float referencePixelsPerUnits = 100)
        {
            return sprite.rect.height / sprite.pixelsPerUnit * referencePixelsPerUnits;
        }
    }
}
