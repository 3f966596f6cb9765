/*
 * Supplies the texture to draw now; Update advances it each frame.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    interface ITextureProvider
    {
        Texture2D CurrentTexture { get; }
        void Update(float deltaTime);
    }
}
