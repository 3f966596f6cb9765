/*
 * Wraps a single fixed texture; Update does nothing, and the texture changes only through the
 * setter.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public class SimpleTexture : ITextureProvider
    {
        public SimpleTexture(Texture2D texture)
        {
            CurrentTexture = texture;
        }
        public Texture2D CurrentTexture { get; set; }
        public void Update(float deltaTime)
        {
        }
    }
}
