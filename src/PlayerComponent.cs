/*
 * Drives the fox. Each Update it reads the keyboard (Space to jump, X held to roll, C to shoot)
 * and moves between the running, jumping, rolling and shooting states through SwitchState.
 * SwitchState swaps the sprite's animation, resizes the entity to that frame size and keeps the
 * feet anchored, and reshapes the game-over trigger. Init finds the required sibling components,
 * gives the fox its starting push and constant forward force, and treats a main-collider hit on
 * "Ground" as landing. The camera follows the fox every frame at cameraOffsetX behind it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace FoxOnTheRun
{
    class PlayerComponent : Component
    {
        private RigidBodyComponent rigidBody;
        private CollisionComponent collisionComponent;
        private CollisionComponent gameOverTrigger;
        
        private SpriteComponent spriteComponent;

        private Entity hunter;

        /// <summary>
        /// Time after a jump during which ground contact does not count as landing, since the fox
        /// still touches the ground as it takes off.
        /// </summary>
        private float timeTillNextJump = 0f;
        /// <summary>
        /// Starts at 0, so the first shot needs 1.5 seconds of play. Each shot lasts pewpewTime and
        /// the next needs pewpewTime + pewpewCooldown after it.
        /// </summary>
        private float timeSincePewPew;
        private const float pewpewTime = 0.5f;
        private const float pewpewCooldown = 1f;
        
        private AnimatedTexture runningAnimation;
        private AnimatedTexture standingAnimation;
        private AnimatedTexture jumpingAnimation;
        private AnimatedTexture pewpewAnimation;
        private AnimatedTexture rollingAnimation;

        public enum State {Running, Jumping, Rolling, Standing, PewPew}
        public State CurrentState { get; private set; }

        public float Speed { get; set; } = 100f;
        /// <summary>
        /// Entity size divided by animation frame size, fixed in Init and applied to every state's
        /// frame size.
        /// </summary>
        private Vector2 scalingFactor = Vector2.One;
        
        /// <summary>
        /// Distance from the camera's X position to the fox; SwitchState shifts it by the same
        /// amount as the fox so the view does not jump.
        /// </summary>
        private float cameraOffsetX = 800f;
        
        private bool grounded=true;
        /// <summary>
        /// Added as an impulse on each jump; landing removes the 80 X part again, so the extra
        /// forward speed lasts only while airborne. MainScene uses Y to compute airtime.
        /// </summary>
        public static Vector2 JumpVelocity { get; } = new Vector2(80, -350);

        private Vector2 GetAnimationScale(ITextureProvider tex)
            => new Vector2(tex.CurrentTexture.Width, tex.CurrentTexture.Height);

        private void SwitchState(State state)
        {
            // Rotation and trigger offsets are reset first, so rolling and standing, which set no
            // offsets, use an unrotated full-size trigger.
            spriteComponent.Rotation = 0;

            var prevScale = Owner.Transform.Scale;
            
            gameOverTrigger.PositionOffset = Vector2.Zero;
            gameOverTrigger.ScaleOffset = Vector2.Zero;
            switch (state)
            {
                case State.Running:
                    // The shot animation has 8 frames to running's 2, and its first four frames
                    // use the first running pose, so dividing by 4 maps the shot frame to the
                    // matching running frame. Offset takes the gap to running's current frame.
                    runningAnimation.Offset = pewpewAnimation.CurrentFrame / (pewpewAnimation.FrameCount/runningAnimation.FrameCount) - runningAnimation.CurrentFrame;
                    
                    
                    spriteComponent.TextureProvider = runningAnimation;
                    var newScaleRun = GetAnimationScale(runningAnimation) * scalingFactor;
                    Owner.Transform.Scale = newScaleRun;
                    
                    // Shrinks the trigger to the lower-right two-thirds of the sprite. At 324 by
                    // 200 the offsets are (108, 66.7) and (-108, -66.7).
                    gameOverTrigger.PositionOffset = new Vector2(newScaleRun.X / 3, newScaleRun.Y / 3);
                    gameOverTrigger.ScaleOffset = new Vector2(-newScaleRun.X / 3, -newScaleRun.Y / 3);
                    break;
                case State.Jumping:
                    spriteComponent.TextureProvider = jumpingAnimation;
                    var newScaleJump = GetAnimationScale(jumpingAnimation) * scalingFactor;
                    Owner.Transform.Scale = newScaleJump;
                    // Shrinks the trigger less vertically in the air: a tenth off the top and a
                    // quarter off the height, and 13/30 off the width.
                    gameOverTrigger.PositionOffset = new Vector2(newScaleJump.X / 3, newScaleJump.Y / 10);
                    gameOverTrigger.ScaleOffset = new Vector2(-newScaleJump.X / 3-newScaleJump.X/10, -newScaleJump.Y / 4);
                    break;
                case State.Rolling:
                    spriteComponent.TextureProvider = rollingAnimation;
                    // Rolling starts tilted by a quarter turn of pi; Update keeps adding rotation
                    // while this state lasts.
                    spriteComponent.Rotation = -MathF.PI / 4;
                    var newScaleRoll = GetAnimationScale(rollingAnimation) * scalingFactor;
                    Owner.Transform.Scale = newScaleRoll;
                    break;
                case State.Standing:
                    spriteComponent.TextureProvider = standingAnimation;
                    var newScaleStand = GetAnimationScale(standingAnimation) * scalingFactor;
                    Owner.Transform.Scale = newScaleStand;
                    break;
                case State.PewPew:
                    // The reverse mapping of the running case: running frame times 8 / 2 gives the
                    // first matching shot frame.
                    pewpewAnimation.Offset = runningAnimation.CurrentFrame * pewpewAnimation.FrameCount / runningAnimation.FrameCount - pewpewAnimation.CurrentFrame;
                    
                    spriteComponent.TextureProvider = pewpewAnimation;
                    var newScalePewpew = GetAnimationScale(pewpewAnimation) * scalingFactor;
                    Owner.Transform.Scale = newScalePewpew;
                    
                    gameOverTrigger.PositionOffset = new Vector2(newScalePewpew.X / 3, newScalePewpew.Y / 3);
                    gameOverTrigger.ScaleOffset = new Vector2(-newScalePewpew.X / 3, -newScalePewpew.Y / 3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Keeps the horizontal centre and the bottom edge where they were. Going from 324 by
            // 200 to 300 by 150 moves the fox by (+12, +50).
            Owner.Transform.Position += new Vector2((prevScale.X - Owner.Transform.Scale.X) / 2, prevScale.Y - Owner.Transform.Scale.Y);
            
            cameraOffsetX += (prevScale.X - Owner.Transform.Scale.X) / 2;
            
            CurrentState = state;
        }

        public override void Init()
        {
            // Takes the last entity named "Hunter" in the current scene; Init throws if none
            // exists.
            foreach (var entity in SceneManager.CurrentScene.GetAllEntities())
            {
                if (entity.Name == "Hunter")
                {
                    hunter = entity;
                }
            }

            if (hunter == null)
                throw new Exception("No hunter");

            runningAnimation = new AnimatedTexture(new[]
            {
                Content.Load<Texture2D>("fox_running_0"),
                Content.Load<Texture2D>("fox_running_1"),
            }, 0.85f);

            standingAnimation = new AnimatedTexture(new[]
            {
                Content.Load<Texture2D>("fox_standing"),
            }, 0.85f);

            jumpingAnimation = new AnimatedTexture(new[]
            {
                Content.Load<Texture2D>("fox_jumping"),
            }, 0.85f);

            pewpewAnimation = new AnimatedTexture(new Texture2D[]
            {
                Content.Load<Texture2D>("fox_running_pew_0"),
                Content.Load<Texture2D>("fox_running_0"),
                
                Content.Load<Texture2D>("fox_running_pew_0"),
                Content.Load<Texture2D>("fox_running_0"),
                
                Content.Load<Texture2D>("fox_running_pew_1"),
                Content.Load<Texture2D>("fox_running_1"),
                
                Content.Load<Texture2D>("fox_running_pew_1"),
                Content.Load<Texture2D>("fox_running_1"),
            }, 0.85f);

            rollingAnimation = new AnimatedTexture(new[]
            {
                Content.Load<Texture2D>("fox_rolling"),
            }, 0.85f);

            rigidBody = Owner.FindComponent<RigidBodyComponent>();
            if (rigidBody == null)
                throw new Exception("No RigidBody");

            collisionComponent = Owner.FindComponent<CollisionComponent>("MainCollider");
            if (collisionComponent == null)
                throw new Exception("No MainCollider");
            
            gameOverTrigger = Owner.FindComponent<CollisionComponent>("GameOverTrigger");
            if (gameOverTrigger == null)
                throw new Exception("No GameOverTrigger");

            spriteComponent = Owner.FindComponent<SpriteComponent>();
            if (spriteComponent == null)
                throw new Exception("No SpriteComponent");

            spriteComponent.TextureProvider = runningAnimation;
            // Derived from the size MainScene gave the entity, so every animation is drawn at that
            // same scale.
            scalingFactor =  Owner.Transform.Scale / GetAnimationScale(runningAnimation);
            
            // A one-time push of 100 to start running, plus a constant forward force of 2 that
            // keeps the fox accelerating.
            rigidBody.Impulses.Add(new Vector2(100,0));
            rigidBody.PermanentForces.Add(new Vector2(2, 0));
            
            collisionComponent.OnCollision += (other) =>
            {
                // Counts as a landing only after the take-off window has passed and only while
                // airborne, so repeated ground contacts while running do nothing.
                if (other.Owner.Name == "Ground" && timeTillNextJump <= 0 && !grounded)
                {
                    grounded=true;
                    rigidBody.Impulses.Add(new Vector2(-JumpVelocity.X, 0)); 
                    // Only a jump switches back here; a shot that ends after landing picks Running
                    // itself because grounded is now true.
                    if(CurrentState == State.Jumping) 
                        SwitchState(State.Running);
                }
            };
        }

        public override void Update(float deltaTime)
        {
            // Faster running shortens the animation cycle. At X velocity 100 it is 1.5 seconds,
            // and from 300 upward it stays at the 0.5 floor; a negative velocity also yields 0.5.
            runningAnimation.AnimationDuration = Math.Abs(Math.Max(150 / rigidBody.Velocity.X, 0.5f));
            pewpewAnimation.AnimationDuration = Math.Abs(Math.Max(150 / rigidBody.Velocity.X, 0.5f));
            
            Camera.Position = new Vector2(Owner.Transform.Position.X - cameraOffsetX, Camera.Position.Y);

            KeyboardState keyboardState = Keyboard.GetState();
            Vector2 direction = new Vector2(0, 0);

            // Jumping is allowed only from running on the ground, not while rolling, shooting or
            // airborne.
            if (keyboardState.IsKeyDown(Keys.Space) && CurrentState == State.Running && grounded)
            {
                grounded = false;
                SwitchState(State.Jumping);
                timeTillNextJump = 0.1f;
                rigidBody.Impulses.Add(JumpVelocity); 
            }

            // Rolling lasts only while X is held and can only begin from running.
            if (keyboardState.IsKeyDown(Keys.X))
            {
                if (CurrentState == State.Running)
                    SwitchState(State.Rolling);
            }

            if (keyboardState.IsKeyUp(Keys.X))
            {
                if (CurrentState == State.Rolling)
                    SwitchState(State.Running);
            }

            if (CurrentState == State.Rolling)
            {
                // Spins by an amount proportional to X velocity each update: at 200 that is 0.04
                // pi radians per call.
                spriteComponent.Rotation += 0.0002f * MathF.PI * rigidBody.Velocity.X;
            }
            
            if (keyboardState.IsKeyDown(Keys.C))
            {
                // Shooting can start from any state once 1.5 seconds have passed since the
                // previous shot began.
                if (timeSincePewPew > pewpewCooldown + pewpewTime)
                {
                    timeSincePewPew = 0;
                    SwitchState(State.PewPew);
                }
            }

            // A shot that ends in the air goes back to jumping; landing then switches to running.
            if (CurrentState == State.PewPew && timeSincePewPew > pewpewTime)
            {
                SwitchState(grounded ? State.Running : State.Jumping);
            }
            
            if (direction.Length() > 1)
                direction.Normalize();
			
            rigidBody.Forces.Add(direction * Speed);

            // Both timers advance after the checks above, so a jump started this frame keeps its
            // full 0.1-second window.
            timeTillNextJump -= deltaTime;
            timeSincePewPew += deltaTime;
        }
    }
}
