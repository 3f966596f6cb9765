/*
 * Shows the main menu: a full-screen background and four buttons stacked at the same X, 130 units
 * apart, whose clicks switch to the game, instructions, credits or high-score scene through
 * SceneManager.SetScene. Init starts a looping menu track and builds and adds the entities before
 * calling the base Init, and Unload stops and disposes that track before clearing the entities.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace FoxOnTheRun
{
    class MenuScene : Scene
    {
        /// <summary>
        /// The loaded sound and the playing instance are kept so Unload can stop and dispose the
        /// instance.
        /// </summary>
        public SoundEffect mySound;
        public SoundEffectInstance instance;

        public override void  Init()
        {
            mySound = Content.Load<SoundEffect>("menusound");
            instance = mySound.CreateInstance();
            instance.Pitch = 1.0f;
            // Looped, the menu music plays until Unload stops it.
            instance.IsLooped = true;
            instance.Play();
            
            var startGame = new Entity();
            var credits = new Entity();
            var instruction = new Entity();
            var background = new Entity();
            var highScore = new Entity();
            
            background.Transform.Position = new Vector2(0, 0);
            // Sized to cover the whole screen and drawn at the lowest depth, behind the buttons at
            // depth 500.
            background.Transform.Scale = new Vector2(1606, 1000);
            background.AddComponent( new SpriteComponent()
            {
                Depth = -1000,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Background_without_buttons").ToSimpleTexture()
            });
            
            // Buttons are 350 wide and 110 tall at Y 315, 445, 575 and 705, leaving a 20-unit gap
            // between them; the game's pause overlay reuses the same slots.
            startGame.Transform.Position = new Vector2(625, 315);
            startGame.Transform.Scale = new Vector2(350, 110);
            startGame.AddComponent( new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
            });
            
            credits.Transform.Position = new Vector2(625, 575);
            credits.Transform.Scale = new Vector2(350, 110);
            credits.AddComponent( new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
                
            });
            instruction.Transform.Position = new Vector2(625, 445);
            instruction.Transform.Scale = new Vector2(350, 110);
            instruction.AddComponent( new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
            });
            
            highScore.Transform.Position = new Vector2(625, 705);
            highScore.Transform.Scale = new Vector2(350, 110);
            highScore.AddComponent( new SpriteComponent()
            {
                Depth = 500,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Rechteck 50").ToSimpleTexture()
            });

            var startGameButton = new ButtonComponent();
            startGameButton.OnClick += (button) =>
            {
                    // Starts a round; MainScene.Init resets its per-round state each time it runs.
                    SceneManager.SetScene(SceneType.MainScene, false);
            };
            var creditsButton = new ButtonComponent();
            creditsButton.OnClick += (button) =>
            {
                SceneManager.SetScene(SceneType.CreditScene, false);
            };
            var instructionButton = new ButtonComponent();
            instructionButton.OnClick += (button) =>
            {
                SceneManager.SetScene(SceneType.InstructionScene, false);
            };
            var highScoreButton = new ButtonComponent();
            highScoreButton.OnClick += (button) =>
            {
                SceneManager.SetScene(SceneType.HighScore, false);
            };
            
            startGame.AddComponent(startGameButton);
            // Each label's Offset is chosen per text to place it inside the 350 by 110 button, so
            // a longer label gets a smaller X offset.
            startGame.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Start Game",
                Color = Color.Black,
                Offset = new Vector2(16,26)
            });

            credits.AddComponent(creditsButton);
            credits.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Credits",
                Color = Color.Black,
                Offset = new Vector2(75, 28)
            });
            
            instruction.AddComponent(instructionButton);
            instruction.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Anleitung",
                Color = Color.Black,
                Offset = new Vector2(33, 29)
            });
            
            highScore.AddComponent(highScoreButton);
            highScore.AddComponent(new TextComponent()
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Highscore",
                Color = Color.Black,
                Offset = new Vector2(37, 30)
            });

            
            // The background is added first; draw order is set by the sprites' Depth values.
            AddEntity(background);
            AddEntity(startGame);
            AddEntity(credits);
            AddEntity(instruction);
            AddEntity(highScore);
            
            base.Init();
        }
        public override void Unload()
        {
            // The music is stopped and disposed before the base unload and before the entities are
            // cleared, mirroring MainScene.
            instance.Stop();
            instance.Dispose();
            base.Unload();
            ClearEntities();
        }
    }    
}
