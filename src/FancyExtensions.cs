/*
 * Wraps a loaded Texture2D in a new SimpleTexture for use as a sprite's texture provider.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public static class FancyExtensions
    {
        public static SimpleTexture ToSimpleTexture(this Texture2D texture)
        {
            return new SimpleTexture(texture);
        }
    }
}
