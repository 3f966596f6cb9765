/*
 * Drives a hunter character that keeps a set horizontal gap to the player, jumps obstacles ahead
 * of itself and shoots. Init collects obstacles and the player from the current scene by name,
 * measures the starting gap, and builds four animations. It also fetches the rigid body, collider
 * and sprite, which it requires. Each Update steers toward the ideal gap, tracks the nearest
 * obstacle ahead of both the hunter and the player, and chooses between jumping, shooting a
 * rolling obstacle and shooting at the player. A small state enum selects the sprite animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FoxOnTheRun
{
    class HunterComponent : Component
    {
        public enum State
        {
            Running,
            Jumping,
            Standing,
            PewPew
        }

        public State CurrentState { get; private set; }
        public float Speed { get; set; } = 100;

        private RigidBodyComponent rigidBody;
        private CollisionComponent collisionComponent;
        private SpriteComponent spriteComponent;

        /// <summary>
        /// Bullet spawn point relative to the hunter's position; it is also the origin used when
        /// aiming at the player.
        /// </summary>
        private readonly Vector2 bulletOffset = new Vector2(200, 90);

        /// <summary>
        /// Filled once in Init, so obstacles added to the scene later are never tracked.
        /// </summary>
        private readonly List<Entity> obstacles = new List<Entity>();
        /// <summary>
        /// Replaced in Init by the scene entity named Player, if there is one.
        /// </summary>
        private Entity player = new Entity();

        /// <summary>
        /// These are indices into obstacles for the nearest obstacle ahead of the hunter and ahead
        /// of the player; -1 means none is tracked.
        /// </summary>
        private int closestObstacle = -1;
        private int closestObstaclePlayer = -1;

        /// <summary>
        /// Set to 0.1 at takeoff. A ground contact ends the jump only after this counts down to
        /// zero, so touching the ground at takeoff does not cancel the jump.
        /// </summary>
        private float timeTillNextJump;

        // PewPew
        float timeSinceShoot;
        /// <summary>
        /// A shot shows PewPew for 0.5 s, and a new shot needs more than 2.5 s since the last one,
        /// so the first shot comes after 2.5 s.
        /// </summary>
        private const float shootDuration = 0.5f;
        private const float shootCooldown = 2;

        // Animations
        private AnimatedTexture runningAnimation;
        private AnimatedTexture standingAnimation;
        private AnimatedTexture jumpingAnimation;
        private AnimatedTexture pewpewAnimation;

        private void SwitchState(State state)
        {
            // Each switch resets rotation and swaps the sprite's provider; the animation objects
            // are reused, not recreated.
            spriteComponent.Rotation = 0;

            switch (state)
            {
                case State.Running:
                    spriteComponent.TextureProvider = runningAnimation;
                    break;
                case State.Jumping:
                    spriteComponent.TextureProvider = jumpingAnimation;
                    break;
                case State.Standing:
                    spriteComponent.TextureProvider = standingAnimation;
                    break;
                case State.PewPew:
                    spriteComponent.TextureProvider = pewpewAnimation;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            CurrentState = state;
        }

        private void Shoot(Vector2 velocity)
        {
            timeSinceShoot = 0;
            SwitchState(State.PewPew);

            // The bullet inherits the hunter's horizontal speed, while its vertical speed comes
            // only from the argument. Example: a hunter speed of 150 in X and an argument of
            // (400,0) give (550,0).
            Bullet b = new Bullet
            {
                Velocity = new Vector2(rigidBody.Velocity.X + velocity.X, velocity.Y)
            };
            b.Transform.Position = this.Owner.Transform.Position + bulletOffset;

            this.SceneManager.CurrentScene.AddEntity(b);
        }

        float idealPlayerDistance;
        public override void Init()
        {
            // Only entities already in the scene when this runs are found, so the player and
            // obstacles must be added first.
            foreach (Entity item in this.SceneManager.CurrentScene.GetAllEntities())
            {
                if (item.Name == "SimpleObstacle" || item.Name == "RollingObstacle")
                {
                    obstacles.Add(item);
                }
                if (item.Name == "Player")
                {
                    player = item;
                }
            }

            if (player == null)
            {
                throw new Exception("No player");
            }

            // Measured once the player is found: the starting gap plus 300.
            idealPlayerDistance = CenterDistanceToPlayer() + 300;

            // Durations are in seconds per full cycle; the running animation's duration is retuned
            // on every Update from the current speed.
            runningAnimation = new AnimatedTexture(new[] {
                Content.Load<Texture2D>("hunter_running_1"),
                Content.Load<Texture2D>("hunter_running_2")
            }, 1);

            standingAnimation = new AnimatedTexture(new[] {
                Content.Load<Texture2D>("hunter_standing"),
            }, 1);

            jumpingAnimation = new AnimatedTexture(new[] {
                Content.Load<Texture2D>("hunter_jump"),
            }, 1);

            pewpewAnimation = new AnimatedTexture(new[] {
                Content.Load<Texture2D>("hunter_pewpew_1"),
                Content.Load<Texture2D>("hunter_pewpew_2")
            }, 0.5f);

            rigidBody = Owner.FindComponent<RigidBodyComponent>();
            if(rigidBody == null)
            {
                throw new Exception("No RigidBody");
            }

            collisionComponent = Owner.FindComponent<CollisionComponent>();
            if (collisionComponent == null)
            {
                throw new Exception("No CollisionComponent");
            }

            spriteComponent = Owner.FindComponent<SpriteComponent>();
            if(spriteComponent == null)
            {
                throw new Exception("No SpriteComponent");
            }

            // CurrentState starts as Running, the enum's first value, which matches this texture.
            // The hunter gets a push of 100 to the right and a steady forward force of 2.
            spriteComponent.TextureProvider = runningAnimation;
            rigidBody.Impulses.Add(new Vector2(100, 0));
            rigidBody.PermanentForces.Add(new Vector2(2, 0));

            // Landing on Ground while Jumping, after the takeoff window, returns the hunter to
            // Running and removes the 70 units of horizontal speed that the jump added.
            collisionComponent.OnCollision += (other) =>
            {
                if (other.Owner.Name == "Ground" 
                    && timeTillNextJump <= 0
                    && CurrentState == State.Jumping)
                {
                    SwitchState(State.Running);
                    rigidBody.Impulses.Add(new Vector2(-70, 0));
                }
            };
        }
        /// <summary>
        /// An index of -1, meaning nothing is ahead, counts as not rolling.
        /// </summary>
        private bool ObstacleIsRolling(int idx)
        {
            if(idx < 0)
            {
                return false;
            }

            return obstacles[idx].Name == "RollingObstacle";
        }

        /// <summary>
        /// Returns the index of the nearest obstacle whose X is strictly greater than posX, or -1
        /// if there is none. Example: obstacles at X 300, 120 and 90 with posX 100 give the index
        /// of the obstacle at 120.
        /// </summary>
        private int FindNewClosestObstacle(float posX)
        {
            float minDist = Single.MaxValue;
            int idx = -1;

            for (int i = 0; i < obstacles.Count; i++)
            {
                float dist = obstacles[i].Transform.Position.X - posX;

                if(dist > 0 && dist < minDist)
                {
                    minDist = dist;
                    idx = i;
                }
            }

            return idx;
        }

        private float CenterDistanceToPlayer()
        {
            // The result is positive when the player's centre is to the right of the hunter's
            // centre.
            return player.Transform.Position.X + player.Transform.Scale.X / 2
                    - Owner.Transform.Position.X - Owner.Transform.Scale.X / 2;
        }

        public override void Update(float deltaTime)
        {
            float distToPlayer = CenterDistanceToPlayer();

            // Applies a proportional correction outside a 10-unit dead zone, and only while
            // Running, by moving the Transform directly at 1.5 times the error per second.
            // Example: an error of 100 with dt = 0.016 moves the hunter 2.4.
            if (Math.Abs(distToPlayer - idealPlayerDistance) > 10
                && CurrentState == State.Running)
            {
                Owner.Transform.Position += new Vector2(1.5f * (distToPlayer - idealPlayerDistance), 0) * deltaTime;
            }
            
            // The distance is -1000 when nothing is tracked. An obstacle already passed also gives
            // a negative distance, and either case triggers a fresh search below.
            float distToObjHun = closestObstacle == -1 ? -1000 :
                obstacles[closestObstacle].Transform.Position.X - Owner.Transform.Position.X;

            float distToObjPlayer = closestObstaclePlayer == -1 ? -1000 :
                obstacles[closestObstaclePlayer].Transform.Position.X - player.Transform.Position.X;

            if (distToObjHun < 0)
            {
                closestObstacle = FindNewClosestObstacle(Owner.Transform.Position.X);
                if (closestObstacle != -1)
                {
                    distToObjHun = obstacles[closestObstacle].Transform.Position.X - Owner.Transform.Position.X;
                }
            }
            if (distToObjPlayer < 0)
            {
                closestObstaclePlayer = FindNewClosestObstacle(player.Transform.Position.X);
                if (closestObstaclePlayer != -1)
                {
                    distToObjPlayer = obstacles[closestObstaclePlayer].Transform.Position.X - player.Transform.Position.X;
                }
                else
                {
                    // No obstacle ahead of the player: the road is clear as far as it goes.
                    distToObjPlayer = Single.MaxValue;
                }
            }

            // Jumps when the tracked obstacle is 100 to 250 units ahead and the hunter is not
            // already jumping. If nothing is ahead, the distance stays at -1000 and no jump
            // happens.
            if (distToObjHun > 100 && distToObjHun < 250 && CurrentState != State.Jumping)
            {
                SwitchState(State.Jumping);
                timeTillNextJump = 0.1f;
                rigidBody.Impulses.Add(new Vector2(70, -350));
            }

            // Roughly how far the player runs in the next 2.5 seconds; used to aim for obstacles
            // coming up soon.
            float playerTravel = 2.5f * (player.FindComponent<RigidBodyComponent>().Velocity.X);
            // A rolling obstacle is shot when it is more than 50 ahead of the player and within
            // 500 or within the player's 2.5 s travel. Example: at a player speed of 300, the
            // travel is 750, so an obstacle 600 ahead qualifies. The player is shot only when the
            // way is clear beyond both 800 and 1.2 times that travel.
            bool shootObstacle =   distToObjPlayer > 50
                                && (distToObjPlayer < 500 || distToObjPlayer < playerTravel) 
                                && ObstacleIsRolling(closestObstaclePlayer);
            bool shootPlayer =    distToObjPlayer > 800
                               && distToObjPlayer > playerTravel * 1.2f;

            // Shots happen only from Running and after the cooldown, and obstacle shots take
            // priority. The player shot aims from the bullet spawn point to the player's centre at
            // speed 400, and Shoot then adds the hunter's X speed.
            if (timeSinceShoot > shootCooldown + shootDuration && CurrentState == State.Running)
            {
                if (shootObstacle)
                {
                    Shoot(new Vector2(400, 0));
                }
                else
                if (shootPlayer)
                {
                    Vector2 dir = player.Transform.Position + player.Transform.Scale / 2
                        - (this.Owner.Transform.Position + bulletOffset);
                    dir.Normalize();
                    Shoot(dir * 400);
                }
            }

            // PewPew returns to Running after 0.5 s.
            if (timeSinceShoot > shootDuration && CurrentState == State.PewPew)
            {
                SwitchState(State.Running);
            }

            // Timers advance after the decisions, so this tick's checks used last tick's values.
            timeTillNextJump -= deltaTime;
            timeSinceShoot += deltaTime;
            // The running cycle shortens as speed grows, with a floor of 0.5 s. Example: an X
            // speed of 100 gives 1.5 s, while 400 gives 0.375, which is raised to 0.5.
            runningAnimation.AnimationDuration = Math.Abs(Math.Max(150f / rigidBody.Velocity.X, 0.5f));
        }
    }
}
