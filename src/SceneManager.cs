/*
 * Owns one instance of each scene and switches between them. SetScene only records a request. The
 * switch happens at the start of the next Update, which unloads the current scene, resets the
 * camera and initialises the new one before updating it. Init must run first so GetScene has
 * instances to return.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public enum SceneType
    {
        MainScene,
        MenuScene,
        CreditScene,
        InstructionScene,
        HighScore,
    }
    public class SceneManager
    {
        public Scene CurrentScene { get; private set; }
        private SceneType? nextSceneType;
        private SceneType? currentSceneType;

        private Scene mainScene;
        private Scene menuScene;
        private Scene creditScene;
        private Scene instructionScene;
        private Scene highScoreScene;


        public void Init()
        {
            // Scenes are built once and reused, so returning to a scene calls Init on the same
            // object that was left through Unload.
            mainScene = new MainScene();
            menuScene = new MenuScene();
            creditScene = new CreditScene();
            instructionScene = new InstructionScene();
            highScoreScene = new Highscore();
        }

        private Scene GetScene(SceneType type)
        {
            switch (type)
            {
                case SceneType.MainScene:
                    return mainScene;
                case SceneType.MenuScene:
                    return menuScene;
                case SceneType.CreditScene:
                    return creditScene;
                case SceneType.InstructionScene:
                    return instructionScene;
                case SceneType.HighScore:
                    return highScoreScene;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SetScene(SceneType type, bool reload = false)
        {
            // currentSceneType starts null, so the first request is always taken; while on
            // MenuScene, SetScene(MenuScene) is ignored but SetScene(MenuScene, true) unloads and
            // re-initialises it.
            if (type == currentSceneType && !reload) return;
            nextSceneType = type;
        }

        private void SwitchScene()
        {
            if (nextSceneType == null) return;
            var next = GetScene(nextSceneType.Value);
            CurrentScene?.Unload();
            Camera.Position = Vector2.Zero;
            CurrentScene = next;
            currentSceneType = nextSceneType;
            // Cleared so that later Updates do not switch again until a new request arrives.
            nextSceneType = null;
            CurrentScene.Init();
        }

        public void Update(float deltaTime)
        {
            SwitchScene();
            CurrentScene?.Update(deltaTime);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            CurrentScene?.Draw(spriteBatch);
        }
    }
}
