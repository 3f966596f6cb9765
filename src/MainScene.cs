/*
 * Runs one round of the endless runner. Init builds the fox, the hunter, the ground, two scrolling
 * background tiles, a pool of seven obstacles, a score display and hidden pause and game-over
 * overlays, then hands them all to the base scene. Each Update widens the obstacle spacing as the
 * fox speeds up, and moves any obstacle the camera has passed to a random spot beyond the last one
 * placed. A manager entity toggles Pause and Unpause on Escape. The player's trigger collider
 * calls GameOver, which records the score once and freezes the moving entities, and Unload stops
 * the looping music and clears the entities.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FoxOnTheRun
{
    class MainScene : Scene
    {
        private Entity player;
        private Entity background1, background2;
        private Entity ground;
        /// <summary>
        /// Pool of obstacles that are recycled instead of created; Update reshuffles its order
        /// every few seconds.
        /// </summary>
        private Entity[] obstacles;
        private Entity hunter;
        private Entity score;
        private Entity pauseText;
        private Entity gameOverText;
        private Entity continueButton;
        private Entity quitButton;

        /// <summary>
        /// Once set, Pause returns early and GameOver stops writing further scores.
        /// </summary>
        private bool gameOver;
        private bool paused;

        private const int simpleObstacleCount = 5;
        private const int rollingObstacleCount = 2;

        /// <summary>
        /// X of the right edge of the obstacle placed furthest ahead; every recycled obstacle is
        /// placed beyond it and then advances it.
        /// </summary>
        private float lastObstaclePosX;
        /// <summary>
        /// Counts down in seconds; at or below zero the next Update shuffles the pool and restarts
        /// it at obstacleReorderTime.
        /// </summary>
        private float timeSinceLastObstacleReorder;
        private const float obstacleReorderTime = 3f;

        /// <summary>
        /// Bounds of the random gap between consecutive obstacles; Update raises both as the fox
        /// speeds up, keeping their ratio.
        /// </summary>
        private int minObstacleDist = 500;
        private int maxObstacleDist = 2500;

        /// <summary>
        /// Seconds the fox spends in the air per jump, computed once in Init from the jump and
        /// gravity constants.
        /// </summary>
        private float jumpDuration;

        public SoundEffect mySound;
        public SoundEffectInstance instance;

        /// <summary>
        /// Fixed seed, and Init reseeds it with the same value, so every round draws from the same
        /// random sequence.
        /// </summary>
        private Random rand = new Random(44);


        private void GameOver()
        {
            // Only the first call in a round writes the score, so collisions that repeat the call
            // after the round ends add no further entries.
            if (!gameOver)
            {
                // Score is the player's X position divided by 10, rounded as the on-screen score
                // shows it, e.g. X = 12345 gives 1235.
                ScoreBoard.WriteScore(int.Parse((player.Transform.Position.X / 10).ToString("0")));
            }

            gameOver = true;
            // Unpause runs first because it hides quitButton; the next lines show it again
            // together with the game-over text.
            Unpause();

            gameOverText.Active = true;
            quitButton.Active = true;

            // Freezes updates of the player, hunter, obstacles and every bullet, found by the name
            // "Bullet", while they stay in the scene.
            player.UpdateActive = false;
            hunter.UpdateActive = false;
            foreach (var obstacle in obstacles)
                obstacle.UpdateActive = false;
            
            foreach (var entity in GetAllEntities())
                if (entity.Name == "Bullet")
                    entity.UpdateActive = false;
        }

        private void Pause()
        {
            // Escape is ignored once the round is over, so the pause text cannot cover the
            // game-over text at the same spot.
            if (gameOver)
                return;
            
            paused = true;

            pauseText.Active = true;
            continueButton.Active = true;
            quitButton.Active = true;

            player.UpdateActive = false;
            hunter.UpdateActive = false;
            foreach (var obstacle in obstacles)
                obstacle.UpdateActive = false;
            
            foreach (var entity in GetAllEntities())
                if (entity.Name == "Bullet")
                    entity.UpdateActive = false;
        }

        private void Unpause()
        {
            // Hides all three overlay entities and sets Active on the player, hunter, obstacles
            // and bullets; GameOver relies on this to clear a pause before showing its own
            // overlay.
            paused = false;

            pauseText.Active = false;
            continueButton.Active = false;
            quitButton.Active = false;

            player.Active = true;
            hunter.Active = true;
            foreach (var obstacle in obstacles)
                obstacle.Active = true;
            
            foreach (var entity in GetAllEntities())
                if (entity.Name == "Bullet")
                    entity.Active = true;
        }

        public override void Update(float deltaTime)
        {
            var xVelocity = player.FindComponent<RigidBodyComponent>().Velocity.X;

            // Horizontal distance covered during one jump plus a fifth of a second of running,
            // used as the smallest gap the fox can still clear.
            var avgJumpDist = xVelocity * jumpDuration;
            var avgBulletDist = 0.2f * xVelocity;

            // Integer ratio of the gap bounds, 2500 / 500 = 5 at the start; since max is always
            // set to this factor times min, it stays 5.
            var obstacleFactor = maxObstacleDist / minObstacleDist;
            // The minimum only ever grows. With an X velocity of 300 and a jumpDuration of 2
            // seconds, 600 + 60 = 660 replaces 500, and the maximum becomes 3300.
            minObstacleDist = (int)MathF.Max(minObstacleDist, avgJumpDist + avgBulletDist);
            maxObstacleDist = obstacleFactor * minObstacleDist;

            if (timeSinceLastObstacleReorder <= 0)
            {
                // Sorting by random keys shuffles the pool, so which obstacle type is recycled
                // next varies over the run.
                obstacles = obstacles.OrderBy(x => rand.Next()).ToArray();
                timeSinceLastObstacleReorder = obstacleReorderTime;
            }
            foreach (var obstacle in obstacles)
            {
                // The obstacle's right edge has fallen behind the camera's X position, so it is
                // reused ahead.
                if (Camera.Position.X > obstacle.Transform.Position.X + obstacle.Transform.Scale.X)
                {
                    // The upper bound is exclusive, so the gap lies in [minObstacleDist,
                    // maxObstacleDist).
                    var randomDist = rand.Next(minObstacleDist, maxObstacleDist);
                    obstacle.Transform.Position = new Vector2((lastObstaclePosX + randomDist),
                        obstacle.Transform.Position.Y);
                    // Advances past this obstacle's width, so the next one placed in the same
                    // frame chains after it. From 0 with gaps 700 and 900 and width 100, the
                    // positions are 700 and 1700.
                    lastObstaclePosX += randomDist + obstacle.Transform.Scale.X;
                }
            }

            timeSinceLastObstacleReorder -= deltaTime;
            
            base.Update(deltaTime);
        }

        public override void Init()
        {
            mySound = Content.Load<SoundEffect>("mainsound");
            instance = mySound.CreateInstance();
            instance.Pitch = 1.0f;
            instance.IsLooped = true;
            instance.Play();

            // Time of flight under constant gravity is twice the launch speed divided by gravity;
            // the jump velocity's Y is negative (upward), hence the leading minus.
            jumpDuration = -2 * PlayerComponent.JumpVelocity.Y / GravityComponent.Gravity.Y;
            
            paused = false;
            gameOver = false;

            // Resets every per-round field to its initial value, so a later Init starts a fresh
            // round with the same gap bounds and random seed.
            lastObstaclePosX = 0;
            timeSinceLastObstacleReorder = 0;
            minObstacleDist = 500;
            maxObstacleDist = 2500;
            rand = new Random(44);

            var manager = new Entity() { Name = "GameManager" };

            // Edge detection: Escape toggles pause once per press, and holding the key does not
            // toggle it again every frame; released, it arms the next press.
            var escapePressed = false;
            manager.AddComponent(new ScriptComponent()
            {
                Action = (dt, c) =>
                {
                    var keyboardState = Keyboard.GetState();
                if (keyboardState.IsKeyDown(Keys.Escape) && !escapePressed)
                    {
                        if (paused)
                            Unpause();
                        else
                            Pause();
                          
                        escapePressed = true;
                    }
                    if (keyboardState.IsKeyUp(Keys.Escape))
                        escapePressed = false;
                }
            });

            player = new Entity() {Name = "Player"};
            background1 = new Entity() {Name = "Background"};
            background2 = new Entity() {Name = "Background"};
            ground = new Entity() {Name = "Ground"};
            hunter = new Entity() {Name = "Hunter"};

            obstacles = new Entity[simpleObstacleCount + rollingObstacleCount];
            for (int i = 0; i < simpleObstacleCount; i++)
            {
                // Obstacles start far to the left, behind the camera, so the first Update moves
                // each of them ahead of the player.
                obstacles[i] = new SimpleObstacle();
                obstacles[i].Transform.Position = new Vector2(-1000, 700);
            }

            for (int i = 0; i < rollingObstacleCount; i++)
            {
                obstacles[simpleObstacleCount + i] = new RollingObstacle();
                // Rolling obstacles are placed 80 units higher than simple ones.
                obstacles[simpleObstacleCount + i].Transform.Position = new Vector2(-1000, 620);
            }

            background1.Transform.Position = new Vector2(-700, 0);
            // The two background tiles are each 13000 wide and laid end to end, with background2
            // starting where background1 ends.
            background1.Transform.Scale = new Vector2(13000, 1000);
            background1.AddComponent(new SpriteComponent()
            {
                Depth = -1000,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("forest_background").ToSimpleTexture()
            });
            background1.AddComponent(new ScriptComponent()
            {
                Action = (dt, self) =>
                {
                    // When the camera passes this tile's right edge, the tile jumps two widths
                    // forward, leapfrogging the other tile. For example, background1 spans -700 to
                    // 12300, and once the camera passes 12300 it moves to 25300.
                    if (Camera.Position.X > self.Owner.Transform.Position.X + self.Owner.Transform.Scale.X)
                        self.Owner.Transform.Position += new Vector2(self.Owner.Transform.Scale.X * 2, 0);
                }
            });

            
            background2.Transform.Position = new Vector2(-700+background1.Transform.Scale.X, 0);
            background2.Transform.Scale =  new Vector2(13000, 1000);
            background2.AddComponent(new SpriteComponent()
            {
                Depth = -1000,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("forest_background").ToSimpleTexture()
            });
            background2.AddComponent(new ScriptComponent()
            {
                Action = (dt, self) =>
                {
                    if (Camera.Position.X > self.Owner.Transform.Position.X + self.Owner.Transform.Scale.X)
                        self.Owner.Transform.Position += new Vector2(self.Owner.Transform.Scale.X * 2, 0);
                }
            });

            // The ground is a static 3000-wide collider that the fox lands on; its Name "Ground"
            // is what PlayerComponent checks to detect landing.
            ground.Transform.Position = new Vector2(-3000, 810);
            ground.Transform.Scale = new Vector2(3000,10);
            ground.AddComponent(new RigidBodyComponent() {Static = true});
            ground.AddComponent(new CollisionComponent());
            ground.AddComponent(new ScriptComponent()
            {
                Action = (deltaTime,self) =>
                {
                    // Follows the player every frame, spanning from 1000 behind the fox to 2000
                    // ahead, so a short collider is always underfoot.
                    self.Owner.Transform.Position = new Vector2(player.Transform.Position.X - 1000, self.Owner.Transform.Position.Y);
                }
            });

            player.Transform.Position = new Vector2(100, 600);
            // The sprite has no texture here; PlayerComponent.Init assigns the running animation
            // and derives its scale factor from this size divided by the frame size.
            player.Transform.Scale = new Vector2(81 * 4, 50 * 4);

            player.AddComponent(new SpriteComponent()
            {
                Depth = 0,
                Color = Color.White,
                TextureProvider = null
            });
            var playerComponent = new PlayerComponent();
            playerComponent.Speed = 100;
            player.AddComponent(playerComponent);
            player.AddComponent(new RigidBodyComponent());

            // PlayerComponent.Init looks these two colliders up by these exact Ids and throws if
            // either is missing.
            var mainCollider = new CollisionComponent() { Id = "MainCollider" };
            var gameOverTrigger = new CollisionComponent() { Id = "GameOverTrigger", IsTrigger = true };
            
            mainCollider.OnCollision += other =>
            {
                // A bullet touching the main collider during the shooting state is removed from
                // the scene.
                if (other.Owner.Name == "Bullet" && playerComponent.CurrentState == PlayerComponent.State.PewPew)
                    SceneManager.CurrentScene.RemoveEntity(other.Owner);
            };

            gameOverTrigger.OnCollision += other =>
            {
                // Simple obstacles always end the round, rolling obstacles only when the fox is
                // not rolling, and bullets reaching the trigger always end it.
                if (other.Owner.Name == "SimpleObstacle")
                    GameOver();

                if (other.Owner.Name == "RollingObstacle" && playerComponent.CurrentState != PlayerComponent.State.Rolling)
                    GameOver();

                if (other.Owner.Name == "Bullet")
                    GameOver();
            };
            
            player.AddComponent(mainCollider);
            player.AddComponent(gameOverTrigger);
            player.AddComponent(new GravityComponent());

            hunter.Transform.Position = new Vector2(-600, 500);
            hunter.Transform.Scale = new Vector2(283, 335);
            hunter.AddComponent(new SpriteComponent()
            {
                Depth = 0,
                Color = Color.White,
                TextureProvider = null
            });
            var hunterComponent = new HunterComponent();
            hunterComponent.Speed = 100;
            hunter.AddComponent(hunterComponent);
            hunter.AddComponent(new RigidBodyComponent());
            
            var hunterCollisionComponent = new CollisionComponent();
            hunter.AddComponent(hunterCollisionComponent);
            
            hunter.AddComponent(new GravityComponent());
            
            // IgnoreCamera keeps the score at a fixed screen position while the camera scrolls.
            score = new Entity(){IgnoreCamera = true};
            score.Transform.Position = new Vector2(800 - 75, 50);
            score.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Score",
                Color = Color.Black,
                Offset = new Vector2(0, 30)
            });
            
            var scoreText = new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Score",
                Color = Color.Black,
                Offset = new Vector2(-440, 100)
            };
            
            score.AddComponent(scoreText);
            score.AddComponent(new ScriptComponent()
            {
                Action = (dt, self) =>
                {
                    // Same score as GameOver records: X divided by 10, shown with no decimals.
                    var text = (player.Transform.Position.X/10).ToString("0");
                    // Centres the text in a 50-character field. "1235" gets (50 - 4) / 2 = 23
                    // leading spaces, then is padded on the right to 50 characters.
                    var paddingLeft = (50 - text.Length) / 2;
                    scoreText.Text = text.PadLeft(paddingLeft + text.Length).PadRight(50);
                }
            });

            // Overlays start inactive; Pause and GameOver show them and Unpause hides them. The
            // pause and game-over texts share one position and are never shown together.
            pauseText = new Entity() { Active = false, IgnoreCamera = true };
            gameOverText = new Entity() { Active = false, IgnoreCamera = true };

            continueButton = new Entity() { Active = false, IgnoreCamera = true };
            quitButton = new Entity() { Active = false, IgnoreCamera = true };

            continueButton.Transform.Position = new Vector2(625, 575);
            continueButton.Transform.Scale = new Vector2(350, 110);
            continueButton.AddComponent(new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
            });
            var continueButtonComponent = new ButtonComponent();
            continueButtonComponent.OnClick += (button) => { Unpause(); };
            continueButton.AddComponent(continueButtonComponent);
            continueButton.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Continue",
                Color = Color.Black,
                Offset = new Vector2(48, 30)
            });

            quitButton.Transform.Position = new Vector2(625, 705);
            quitButton.Transform.Scale = new Vector2(350, 110);
            quitButton.AddComponent(new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
            });
            quitButton.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Menu",
                Color = Color.Black,
                Offset = new Vector2(90, 28)
            });
            var  quitButtonComponent = new ButtonComponent();
            quitButtonComponent.OnClick += (button) =>
            {
                // Leaves the round for the menu scene.
                SceneManager.SetScene(SceneType.MenuScene, false);
            };
            quitButton.AddComponent(quitButtonComponent);
            
            
            
            pauseText.Transform.Position = new Vector2(625, 445);
            pauseText.Transform.Scale = new Vector2(350, 110);
            pauseText.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Paused",
                Color = Color.Black,
                Offset = new Vector2(78, 29)
            });
            
            gameOverText.Transform.Position = new Vector2(625, 445);
            gameOverText.Transform.Scale = new Vector2(350, 110);
            gameOverText.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Game Over",
                Color = Color.Black,
                Offset = new Vector2(18, 29)
            });

            AddEntity(background1);
            AddEntity(background2);
            AddEntity(player);
            AddEntity(ground);
            AddEntity(hunter);
            
            foreach (var obstacle in obstacles)
                AddEntity(obstacle);
            
            AddEntity(score);
            
            AddEntity(gameOverText);
            AddEntity(pauseText);
            
            AddEntity(continueButton);
            AddEntity(quitButton);

            AddEntity(manager);
            
            // The base Init runs only after every entity has been added.
            base.Init();
        }

        public override void Unload()
        {
            // The looping music is stopped and disposed before the base unload and before the
            // entities are cleared.
            instance.Stop();
            instance.Dispose();
            base.Unload();
            ClearEntities();
        }
    }
}
