/*
 * Entry class of the game. The constructor publishes the ContentManager and SceneManager through
 * StaticServices, and Initialize sets a 1600 by 1000 back buffer and opens the menu scene. Each
 * frame, the scene updates and collisions are then resolved, before the scene draws in a single
 * FrontToBack sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FoxOnTheRun
{
    public class Game1 : Game
    {
        private GraphicsDeviceManager _graphics;
        private SpriteBatch _spriteBatch;
        private SceneManager SceneManager { get; }

        public Game1()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            SceneManager = new SceneManager();

            // These assignments must happen before any Entity or Component is constructed, because
            // their constructors copy these values.
            StaticServices.Content = Content;
            StaticServices.SceneManager = SceneManager;
        }
        
        protected override void Initialize()
        {
            _graphics.PreferredBackBufferWidth = 1600;
            _graphics.PreferredBackBufferHeight = 1000;
            _graphics.ApplyChanges();
            

            this.SceneManager.Init();
            this.SceneManager.SetScene(SceneType.MenuScene);
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
           
        }

        protected override void Update(GameTime gameTime)
        {
            // The camera size follows the viewport so that off-screen checks use the current
            // window.
            Camera.Scale = GraphicsDevice.Viewport.Bounds.Size.ToVector2();

            // Converts elapsed time to seconds; for example, 16.67 ms becomes about 0.0167.
            float deltaTime = (float) gameTime.ElapsedGameTime.TotalMilliseconds / 1000;

            SceneManager.Update(deltaTime);
            // Collisions run after all scene updates, so their pushes act on positions already
            // moved this frame.
            CollisionManager.Update(deltaTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {

            GraphicsDevice.Clear(Color.CornflowerBlue);
            _spriteBatch.Begin(SpriteSortMode.FrontToBack);

            SceneManager.Draw(_spriteBatch);

            _spriteBatch.End();
            base.Draw(gameTime);
        }
      
    }
}
