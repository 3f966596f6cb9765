/*
 * Defines a projectile that moves by a constant Velocity each script update. It removes itself
 * from the current scene when it touches ground or an obstacle, or when it leaves the camera's
 * horizontal view. Its rigid body is static and its collider is a trigger, so its contacts raise
 * events but never add impulses or push either body.
 */
using Microsoft.Xna.Framework;

namespace FoxOnTheRun
{
    class Bullet : Entity
    {
        public Vector2 Velocity = new Vector2(100, 0);
        public override void Init()
        {
            Name = "Bullet";
            Transform.Scale = new Vector2(50, 50);

            CollisionComponent colliderComp = new CollisionComponent()
            {
                IsTrigger = true,
            };
            colliderComp.OnCollision += (other) =>
            {
                // Only these three owner names remove the bullet; contacts with any other name are
                // ignored.
                if (other.Owner.Name == "Ground" || other.Owner.Name == "SimpleObstacle" || other.Owner.Name == "RollingObstacle")
                {
                    SceneManager.CurrentScene.RemoveEntity(this);
                }
            };

            AddComponent(new SpriteComponent()
            {
                Color = Color.White,
                TextureProvider = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("bullet").ToSimpleTexture(),
                Depth = 10,
            });

            AddComponent(new RigidBodyComponent
            {
                Static = true,
            });

            AddComponent(colliderComp);

            AddComponent(new ScriptComponent()
            {
                Action = (dt, self) =>
                {
                    // Checks whether the bullet is off screen, that is, whether its right edge is
                    // left of the camera's left edge or its left edge is right of the camera's
                    // right edge.
                    if (Camera.Position.X > self.Owner.Transform.Position.X + self.Owner.Transform.Scale.X
                        || Camera.Position.X + Camera.Scale.X < self.Owner.Transform.Position.X)
                    {
                        SceneManager.CurrentScene.RemoveEntity(this);
                    }
                    // The move still happens in the same tick that the removal is requested.
                    self.Owner.Transform.Position += Velocity * dt;
                }
            });

            // Every component must be added before this call, since it runs each component's Init,
            // and the collider's Init looks up the rigid body at that point.
            base.Init();
        }

        public override void Unload()
        {
            base.Unload();
            // Components are cleared only after base.Unload has run their Unload, which
            // unregisters the collider.
            ClearComponents();
        }
    }
}
