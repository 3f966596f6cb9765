/*
 * Checks engine rules on plain objects. Body is an entity that carries a rigid body and a collider
 * and counts its Init and Unload calls. Collide initialises two bodies, runs one CollisionManager
 * step and reports what the first body's collider heard. The other tests build RigidBodyComponent,
 * AnimatedTexture, Scene, Entity and ScoreBoard directly and check their arithmetic and ordering
 * with small worked numbers.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FoxOnTheRun.Tests
{
    /// <summary>
    /// The engine's rules on plain objects, with no window; they run apart from the game tests.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Entity whose Transform.Scale holds its width and height, as the collision checks read
        /// it. Inits and Unloads let scene tests check that each call happens exactly once.
        /// </summary>
        private class Body : Entity
        {
            public readonly RigidBodyComponent Rigid = new RigidBodyComponent();
            public readonly CollisionComponent Collider = new CollisionComponent();
            public int Inits, Unloads;

            public Body(float x, float y, float w, float h)
            {
                Transform.Position = new Vector2(x, y);
                Transform.Scale = new Vector2(w, h);
                AddComponent(Rigid);
                AddComponent(Collider);
            }

            public override void Init() { Inits++; base.Init(); }
            public override void Unload() { Unloads++; base.Unload(); }
        }

        /// <summary>
        /// Initialises both bodies and runs one step of a sixtieth of a second. It returns the
        /// normal and depth from the last OnCollisionDetailed raised for a, or null when none was
        /// raised. Both bodies are unloaded in finally, even if the step throws.
        /// </summary>
        private static (Vector2 normal, float depth)? Collide(Body a, Body b)
        {
            (Vector2, float)? heard = null;
            a.Collider.OnCollisionDetailed += (other, normal, depth) => heard = (normal, depth);
            a.Init();
            b.Init();
            try { CollisionManager.Update(1 / 60f); }
            finally { a.Unload(); b.Unload(); }
            return heard;
        }

        [Fact]
        public void LandingOnAStaticBodyStopsThePlayerAndPushesItOutByATenth()
        {
            // A 10 by 10 fox falling at 5 overlaps the ground's top at y 9 by 1, since its bottom
            // is at 10.
            var fox = new Body(0, 0, 10, 10);
            fox.Rigid.Velocity = new Vector2(0, 5);
            var ground = new Body(0, 9, 100, 10);
            ground.Rigid.Static = true;

            // The normal points up, out of the ground, with depth 1.
            Assert.Equal((new Vector2(0, -1), 1f), Collide(fox, ground));
            // The one impulse cancels the downward speed of 5 exactly.
            Assert.Equal(new[] { new Vector2(0, -5) }, fox.Rigid.Impulses);
            // The fox is pushed up to Y -0.098 (to four places), while the static ground stays
            // where it was.
            Assert.Equal(-0.098f, fox.Transform.Position.Y, 4);
            Assert.Equal(new Vector2(0, 9), ground.Transform.Position);
        }

        [Fact]
        public void TriggersHearOfOverlapsWithoutImpulseAndTouchingEdgesAreNoHit()
        {
            var bullet = new Body(0, 0, 10, 10);
            // As a trigger the bullet hears the same overlap, but no impulse is added and nothing
            // moves.
            bullet.Collider.IsTrigger = true;
            bullet.Rigid.Velocity = new Vector2(0, 5);
            var ground = new Body(0, 9, 100, 10);
            Assert.NotNull(Collide(bullet, ground));
            Assert.Empty(bullet.Rigid.Impulses);
            Assert.Empty(ground.Rigid.Impulses);
            Assert.Equal(Vector2.Zero, bullet.Transform.Position);

            // A bottom edge at 10 meeting a top edge at 10, or sides meeting at X 10, is no hit.
            Assert.Null(Collide(new Body(0, 0, 10, 10), new Body(0, 10, 100, 10)));
            Assert.Null(Collide(new Body(0, 0, 10, 10), new Body(10, 0, 10, 10)));
        }

        [Fact]
        public void AScreenSpaceBoxMeetsTheWorldWhereItIsDrawn()
        {
            // Camera.Position is static, so it is reset in finally for the other tests.
            Camera.Position = new Vector2(1000, 0);
            // With the camera at X 1000, the screen-space box at 0 covers world X 1000 to 1010 and
            // overlaps the box at 1005.
            try { Assert.NotNull(Collide(new Body(0, 0, 10, 10) { IgnoreCamera = true }, new Body(1005, 0, 10, 10))); }
            finally { Camera.Position = Vector2.Zero; }
        }

        [Fact]
        public void RigidBodyAppliesForcesOnceForcesAlwaysAndImpulsesWhole()
        {
            var body = new Body(0, 0, 1, 1).Rigid;
            // With dt 0.5 the velocity becomes (4 * 0.5 + 1, 10 * 0.5) = (3, 5). The impulse is
            // added whole, and forces are scaled by dt.
            body.PermanentForces.Add(new Vector2(0, 10));
            body.Forces.Add(new Vector2(4, 0));
            body.Impulses.Add(new Vector2(1, 0));
            body.Update(0.5f);
            Assert.Equal(new Vector2(3, 5), body.Velocity);
            // The position moves by the new velocity times dt: (3, 5) * 0.5.
            Assert.Equal(new Vector2(1.5f, 2.5f), body.Owner.Transform.Position);
            Assert.Empty(body.Forces);
            Assert.Empty(body.Impulses);
            body.Update(0.5f);
            // On the second step only the permanent force acts, adding 5 to Y.
            Assert.Equal(new Vector2(3, 10), body.Velocity);

            // A static body keeps its velocity and leaves its impulses queued.
            body.Static = true;
            body.Impulses.Add(new Vector2(1, 0));
            body.Update(0.5f);
            Assert.Equal(new Vector2(3, 10), body.Velocity);
            Assert.Single(body.Impulses);
        }

        [Fact]
        public void AnimatedTexturePicksTheFrameFromTimeAndGuardsItsArguments()
        {
            // Three frames with 1 as the second argument; the test expects frame 0, then 1, then 0
            // again after an Update of 0.
            var walk = new AnimatedTexture(new Texture2D[3], 1f);
            walk.Update(0.5f);
            Assert.Equal(0, walk.CurrentFrame);
            walk.Update(0.5f);
            Assert.Equal(1, walk.CurrentFrame);
            walk.Update(0f);
            Assert.Equal(0, walk.CurrentFrame);

            // An offset of -1 wraps round to the last of the three frames.
            var shifted = new AnimatedTexture(new Texture2D[3], 1f) { Offset = -1 };
            shifted.Update(0f);
            Assert.Equal(2, shifted.CurrentFrame);

            // A second argument of 0 and an empty frame array are both rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => new AnimatedTexture(new Texture2D[1], 0f));
            Assert.Throws<ArgumentOutOfRangeException>(() => new AnimatedTexture(new Texture2D[0], 1f));
        }

        [Fact]
        public void SceneQueuesAddsAndRemovesWhileRunning()
        {
            var scene = new Scene();
            var early = new Body(0, 0, 1, 1);
            // Before Init, AddEntity puts the entity in at once, and Init initialises it once.
            scene.AddEntity(early);
            Assert.True(early.InScene);
            scene.Init();
            Assert.Equal(1, early.Inits);

            var late = new Body(0, 0, 1, 1);
            var fleeting = new Body(0, 0, 1, 1);
            // Once the scene has run Init, adds and removes wait for the next Update, so the list
            // still holds only early.
            scene.AddEntity(late);
            scene.AddEntity(fleeting);
            scene.RemoveEntity(early);
            scene.RemoveEntity(fleeting);
            Assert.Equal(new Entity[] { early }, scene.GetAllEntities());

            // Update applies the queue. Late is added and initialised once, early is unloaded
            // once, and fleeting, added and removed in the same step, never shows but is still
            // unloaded once.
            scene.Update(0f);
            Assert.Equal(new Entity[] { late }, scene.GetAllEntities());
            Assert.True(late.InScene && late.Inits == 1);
            Assert.False(early.InScene || early.Unloads != 1);
            Assert.False(fleeting.InScene || fleeting.Unloads != 1);
            scene.Unload();
        }

        [Fact]
        public void FindComponentMatchesTheExactTypeAndTheId()
        {
            var fox = new Entity();
            var sprite = new SpriteComponent();
            var main = new CollisionComponent { Id = "MainCollider" };
            var plain = new CollisionComponent();
            fox.AddComponent(sprite);
            fox.AddComponent(main);
            fox.AddComponent(plain);

            // FindComponent matches the exact type only, so asking for the base Component finds
            // nothing.
            Assert.Same(sprite, fox.FindComponent<SpriteComponent>());
            Assert.Null(fox.FindComponent<Component>());
            // With no id the first CollisionComponent added is returned. A given id picks the
            // matching one, null picks the one without an id, and an unknown id gives null.
            Assert.Same(main, fox.FindComponent<CollisionComponent>());
            Assert.Same(main, fox.FindComponent<CollisionComponent>("MainCollider"));
            Assert.Same(plain, fox.FindComponent<CollisionComponent>(null));
            Assert.Null(fox.FindComponent<CollisionComponent>("GameOverTrigger"));
        }

        [Fact]
        public void ScoreBoardAppendsScoresAndReadsThemBackInOrder()
        {
            // With the score folder removed, GetScores returns an empty list.
            if (Directory.Exists(TestFolders.ScoreFolder)) Directory.Delete(TestFolders.ScoreFolder, true);
            Assert.Empty(ScoreBoard.GetScores());
            ScoreBoard.WriteScore(17);
            ScoreBoard.WriteScore(4);
            // Scores are appended, so they read back in the order they were written.
            Assert.Equal(new[] { 17, 4 }, ScoreBoard.GetScores());
        }
    }
}
