/*
 * Builds a static trigger obstacle drawn as two layered sprites over one 330 by 220 box, and
 * removes its components again on unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    class RollingObstacle : Entity
    {
        public RollingObstacle()
        {
            Name = "RollingObstacle";
            Transform.Scale = new Vector2(330, 220);
        }
        public override void Init()
        {
            // Depth -10 and 10 map to layer depths 0.4995 and 0.5005, so a sprite with a depth
            // between them sorts between the two halves.
            AddComponent(new SpriteComponent
            {
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("rolling_tree_front").ToSimpleTexture(),
                Depth = -10
            });

            AddComponent(new SpriteComponent
            {
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("rolling_tree_back").ToSimpleTexture(),
                Depth = 10
            });

            // A Static body returns from Update at once, so physics never moves this obstacle.
            AddComponent(new RigidBodyComponent { Static = true });
            AddComponent(new CollisionComponent
            {
                IsTrigger = true,
                PositionOffset = new Vector2(70, 40),
                ScaleOffset = new Vector2(-70,-40)
            });
            base.Init();
        }

        public override void Unload()
        {
            base.Unload();
            // Init creates new components every time it runs, so they are cleared here before the
            // entity can be initialised again.
            ClearComponents();
        }
    }
}
