/*
 * Draws its texture stretched to the owner's Transform.Scale, with Transform.Position as the
 * top-left corner, shifted by the camera unless the owner ignores it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    class SpriteComponent : Component
    {
        public Color Color { get; set; } = Color.White;
        public int Depth { get; set; } = 0;
        public ITextureProvider TextureProvider { get; set; }
        public float Rotation { get; set; } = 0f;

        public override void Draw(SpriteBatch spriteBatch)
        {
            if(TextureProvider == null) return;
            var texture = TextureProvider.CurrentTexture;
            var scale = Owner.Transform.Scale;
            // A 100 by 50 texture on a 330 by 220 box gives a scale of (3.3, 4.4).
            var realScale = new Vector2(scale.X / texture.Width, scale.Y / texture.Height);
            var pos = Owner.Transform.Position;
            if (!Owner.IgnoreCamera) pos -= Camera.Position;
            // A centre origin plus pos + scale/2 keeps the top-left placement while Rotation turns
            // the sprite about its centre.
            var origin = new Vector2(texture.Width, texture.Height) / 2;
            // Layer depth is 0.5 + Depth/20000, so Depth 10 gives 0.5005.
            spriteBatch.Draw(
                texture,
                pos + scale/2,
                null,
                Color,
                Rotation,
                origin,
                realScale,
                SpriteEffects.None,
                0.5f + Depth/20000f
            );
        }

        public override void Update(float deltaTime)
        {
            TextureProvider?.Update(deltaTime);
        }
    }
}
