/*
 * Builds a static trigger obstacle with one sprite stretched to a 254 by 140 box; its components
 * are created in Init and cleared in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public class SimpleObstacle : Entity
    {
        public SimpleObstacle()
        {
            Name = "SimpleObstacle";
            Transform.Scale = new Vector2(254, 140);
        }
        public override void Init()
        {
            AddComponent(new SpriteComponent
            {
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("stamm").ToSimpleTexture(),
                Depth = 10
            });
            // A Static body returns from Update at once, so physics never moves this obstacle.
            AddComponent(new RigidBodyComponent { Static = true });
            AddComponent(new CollisionComponent
            {
                IsTrigger = true,
                PositionOffset = new Vector2(60, 30),
                ScaleOffset = new Vector2(-140, -30)
            });
            base.Init();
        }

        public override void Unload()
        {
            base.Unload();
            // Cleared because Init adds a new set of components each time it runs.
            ClearComponents();
        }
    }
}
