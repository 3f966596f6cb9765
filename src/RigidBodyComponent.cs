/*
 * Integrates motion for its owner each frame: summed accelerations change Velocity, which then
 * moves Owner.Transform.Position, and a Static body does nothing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FoxOnTheRun
{
    class RigidBodyComponent : Component
    {
        public List<Vector2> PermanentForces { get; } = new List<Vector2>();
        /// <summary>
        /// PermanentForces apply every frame, while Forces and Impulses are consumed once; entries
        /// act as accelerations because no mass divides them, and they stay queued while Static is
        /// set.
        /// </summary>
        public List<Vector2> Forces { get; } = new List<Vector2>();
        public List<Vector2> Impulses { get; } = new List<Vector2>();

        public Vector2 Velocity { get; set; }
        public Vector2 Acceleration { get; set; }
        public bool Static { get; set; }

        public override void Update(float deltaTime)
        {
            if(Static)return;
            Acceleration = new Vector2(0, 0);
            foreach (var acceleration in PermanentForces)
            {
                Acceleration += acceleration;
            }
            foreach (var acceleration in Forces)
            {
                Acceleration += acceleration;
            }
            Forces.Clear();
            foreach (var impulse in Impulses)
            {
                Velocity += impulse;
            }
            Impulses.Clear();

            // Velocity is updated before position, so the position step uses the new velocity:
            // from rest with (0,100) and deltaTime 0.5, Velocity becomes (0,50) and Position moves
            // by (0,25).
            Velocity += Acceleration * deltaTime;
            Owner.Transform.Position += Velocity * deltaTime;
        }
    }
}
