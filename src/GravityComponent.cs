/*
 * Adds a constant force of 300 in +Y to the owner's rigid body once, at Init. It throws if no
 * RigidBodyComponent is present at that time.
 */
using Microsoft.Xna.Framework;
using System;

namespace FoxOnTheRun
{
    class GravityComponent : Component
    {
        public static Vector2 Gravity { get; } = new Vector2(0, 300);

        private RigidBodyComponent rigidBody;
        
        public override void Init()
        {
            rigidBody = Owner.FindComponent<RigidBodyComponent>();
        
            if (rigidBody == null)
            {
                throw new Exception("No RigidBody");
            }

            rigidBody.PermanentForces.Add(Gravity);
        }

    }
}
