using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;

namespace FoxOnTheRun
{
    class CreditScene : Scene
    {
        public SoundEffect mySound;
        public SoundEffectInstance instance;

        public override void Init()
        {
            // Shows the credits screen. Init starts a looping menu sound and adds a full-window
            // credits image plus a script entity that switches to the menu scene while Escape is
            // down. Unload stops and disposes the sound before clearing the entities.
            mySound = Content.Load<SoundEffect>("menusound");
            instance = mySound.CreateInstance();
            instance.Pitch = 1.0f;
            instance.IsLooped = true;

            // Played until Unload stops and disposes it; every Init makes a new instance.
            instance.Play();

            Entity gameManager = new Entity
            {
                Name = "GameManager"
            };

            gameManager.AddComponent(new ScriptComponent()
            {
                Action = (dt, c) =>
                {
                    var state = Keyboard.GetState();
                    if (state.IsKeyDown(Keys.Escape))
                    {
                        SceneManager.SetScene(SceneType.MenuScene);
                    }
                }
            });

            var background = new Entity();
            background.Transform.Position = new Vector2(0, 0);
            // The drawn size is 1606 by 1000, slightly wider than the 1600 by 1000 back buffer
            // that Game1 requests.
            background.Transform.Scale = new Vector2(1606, 1000);
            background.AddComponent(new SpriteComponent
            {
                Depth = -1000,
                Color = Color.White,
                TextureProvider = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Credits").ToSimpleTexture()
            });

            AddEntity(background);
            AddEntity(gameManager);

            base.Init();
        }

        public override void Unload()
        {
            // The sound instance is stopped and disposed here, and the next Init creates a fresh
            // one.
            instance.Stop();
            instance.Dispose();
            base.Unload();
            ClearEntities();
        }
    }
}
