/*
 * Draws Text in Font at the owner's position plus Offset, shifted by the camera unless the owner
 * ignores it; nothing is drawn without a Font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    class TextComponent : Component
    {
        public SpriteFont Font { get; set; }
        public string Text { get; set; }
        public Vector2 Offset { get; set; }
        /// <summary>
        /// The default of 1000 gives layer depth 0.55, against 0.5 for a sprite at its default
        /// Depth of 0.
        /// </summary>
        public int Depth { get; set; } = 1000;
        public Color Color { get; set; } = Color.Black;

        public override void Draw(SpriteBatch spriteBatch)
        {

            if (Font == null) return;

            var pos = Owner.Transform.Position;
            if (!Owner.IgnoreCamera) pos -= Camera.Position;

            spriteBatch.DrawString(
                Font,
                Text,
                pos + Offset,
                Color,
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0.5f + Depth/20000f
                );
        }
    }
}
