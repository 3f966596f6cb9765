/*
 * Provides axis-aligned box collision. Each CollisionComponent registers with the static
 * CollisionManager on Init and unregisters on Unload, and CollisionManager.Update tests every
 * registered pair once per frame. For an overlapping pair, the axis with the smaller overlap gives
 * the normal. Bodies moving into each other receive opposite impulses, non-static bodies are
 * nudged apart, and both components then raise their events. Triggers skip the impulses and the
 * nudging but still get events. A RigidBodyComponent on the same entity is required when Init
 * runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FoxOnTheRun
{
    class CollisionComponent : Component
    {
        public RigidBodyComponent RigidBody { get; private set; }
        /// <summary>
        /// These offsets shift the box position and add to its size relative to the owner's
        /// Transform.
        /// </summary>
        public Vector2 PositionOffset { get; set; } = Vector2.Zero;
        public Vector2 ScaleOffset { get; set; } = Vector2.Zero;

        public bool IsTrigger { get; set; } = false;

        public event Action<CollisionComponent> OnCollision;
        public event Action<CollisionComponent, Vector2, float> OnCollisionDetailed;

        public override void Init()
        {
            // Init throws if the owner has no RigidBodyComponent at this point.
            RigidBody = Owner.FindComponent<RigidBodyComponent>();

            if (RigidBody == null)
            {
                throw new Exception("No RigidBody");
            }

            CollisionManager.RegisterCollisionComponent(this);
        }

        public override void Unload()
        {
            CollisionManager.UnregisterCollisionComponent(this);
        }

        public void CollisionOccurred(CollisionComponent other, Vector2 normal, float overlap)
        {
            // Both events fire for each collision; OnCollision receives only the other component.
            OnCollision?.Invoke(other);

            OnCollisionDetailed?.Invoke(other, normal, overlap);
        }
    }

    static class CollisionManager
    {
        private static List<CollisionComponent> activeColliders = new List<CollisionComponent>();

        public static void RegisterCollisionComponent(CollisionComponent c)
        {
            activeColliders.Add(c);
        }

        public static void UnregisterCollisionComponent(CollisionComponent c)
        {
            activeColliders.Remove(c);
        }

        public static void Update(float deltaTime)
        {
            // Each unordered pair is tested exactly once because j starts at i + 1, so n colliders
            // give n(n-1)/2 tests.
            for (int i = 0; i < activeColliders.Count; i++)
            {
                for (int j = i + 1; j < activeColliders.Count; j++)
                {
                    HandleCollision(activeColliders[i], activeColliders[j]);
                }
            }
        }

        private static void HandleCollision(CollisionComponent a, CollisionComponent b)
        {
            var transformA = a.Owner.Transform;
            var transformB = b.Owner.Transform;

            Vector2 posA, posB, scaleA, scaleB;

            posA = transformA.Position + a.PositionOffset;
            posB = transformB.Position + b.PositionOffset;
            scaleA = transformA.Scale + a.ScaleOffset;
            scaleB = transformB.Scale + b.ScaleOffset;

            // Screen-space entities are moved into world space by the camera offset; every test in
            // this method uses this shared space.
            if (a.Owner.IgnoreCamera)
            {
                posA += Camera.Position;
            }

            if (b.Owner.IgnoreCamera)
            {
                posB += Camera.Position;
            }

            bool collision = true;

            // Here "top" is the larger Y value (Y plus height) and "bottom" is the smaller one.
            float aTop = posA.Y + scaleA.Y;
            float aBottom = posA.Y;

            float aRight = posA.X + scaleA.X;
            float aLeft = posA.X;

            float bTop = posB.Y + scaleB.Y;
            float bBottom = posB.Y;

            float bRight = posB.X + scaleB.X;
            float bLeft = posB.X;

            // If the boxes are separated on either axis, there is no overlap. Edges that only
            // touch pass this test and are rejected by the <= 0 check further down.
            if (aBottom > bTop || bBottom > aTop)
            {
                collision = false;
            }

            if (aLeft > bRight || bLeft > aRight)
            {
                collision = false;
            }

            if (!collision)
            {
                return;
            }

            float normalX = 1;
            float normalY = 1;

            //Colliders touch, find collision plane and collision depth

            float aTopDist = aTop - bBottom;
            float aBottomDist = bTop - aBottom;

            float minVertDist;

            // These are the penetrations from each side, and the smaller one is the real overlap.
            // normalY becomes -1 when A lies on B's low-Y side, so the normal points from B toward
            // A. Example: with A spanning Y 0..10 and B spanning Y 8..20, aTopDist is 2 and
            // aBottomDist is 20, giving an overlap of 2 and normalY of -1.
            if (aTopDist < aBottomDist)
            {
                minVertDist = aTopDist;
                normalY *= -1;
            }
            else
            {
                minVertDist = aBottomDist;
            }

            float aRightDist = aRight - bLeft;
            float aLeftDist = bRight - aLeft;

            float minHorDist;

            // The X axis is handled the same way: normalX becomes -1 when A lies on B's low-X
            // side.
            if (aRightDist < aLeftDist)
            {
                minHorDist = aRightDist;
                normalX *= -1;
            }
            else
            {
                minHorDist = aLeftDist;
            }

            // Zero overlap on either axis means the edges only touch, which is not a collision.
            if (minHorDist <= 0 || minVertDist <= 0)
            {
                //no collision
                return;
            }

            float collisionDepth = 0;

            // The collision is resolved along the axis of shallower overlap, and ties go
            // horizontal. Example: a vertical overlap of 2 and a horizontal overlap of 5 give a
            // normal of (0, ±1) and a depth of 2.
            if (minVertDist < minHorDist)
            {
                //vertical collision
                normalX = 0;
                collisionDepth = minVertDist;
            }
            else
            {
                normalY = 0;
                collisionDepth = minHorDist;
            }

            Vector2 normal = new Vector2(normalX, normalY);

            // A negative relNormal means the bodies are approaching along the normal. Each
            // update-active side gets an impulse that cancels that approach. Example: A moving at
            // (0,50) onto a resting B with a normal of (0,-1) gives relNormal = -50, so A gets
            // (0,-50) and B gets (0,50).
            var relVelocity = a.RigidBody.Velocity - b.RigidBody.Velocity;
            var relNormal = relVelocity.X * normal.X + relVelocity.Y * normalY;

            if (relNormal < 0 && !a.IsTrigger && !b.IsTrigger)
            {
                if(a.Owner.UpdateActive)
                    a.RigidBody.Impulses.Add(-relNormal * normal);
                if(b.Owner.UpdateActive)
                    b.RigidBody.Impulses.Add(relNormal * normal);
            }

            // Each non-static body moves 10% of (depth - 0.02) along the normal per call, so the
            // overlap drains over several frames, and an overlap of up to 0.02 is left alone.
            // Example: a depth of 1.02 moves each body by 0.1.
            float epsilon = 0.02f;

            if (collisionDepth > epsilon && !a.IsTrigger && !b.IsTrigger)
            {
                if (!a.RigidBody.Static)
                {
                    a.Owner.Transform.Position +=  (collisionDepth - epsilon)
                                                   * 0.1f
                                                   * normal;
                }

                if (!b.RigidBody.Static)
                {
                    b.Owner.Transform.Position -= (collisionDepth - epsilon)
                                                  * 0.1f
                                                  * normal;
                }
            }

            // Events fire after the response, and both sides receive the same normal, which points
            // toward A.
            a.CollisionOccurred(b, normal, collisionDepth);
            b.CollisionOccurred(a, normal, collisionDepth);
        }
    }
}
