/*
 * High-score screen that loops the menu sound and switches to the menu on Escape. It shows a title
 * and a score list that a script rebuilds on every update from ScoreBoard, sorted highest first,
 * cut to ten entries and each roughly centred in a 50-character field. Unload stops and disposes
 * the sound and then clears the entities.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FoxOnTheRun
{
    class Highscore : Scene
    {
        public SoundEffect mySound;
        public SoundEffectInstance instance;

        public override void Init()
        {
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
            background.Transform.Scale = new Vector2(1606, 1000);
            background.AddComponent(new SpriteComponent
            {
                Depth = -1000,
                Color = Color.White,
                TextureProvider = Content.Load<Texture2D>("Background_without_buttons").ToSimpleTexture()
            });

            var scoreBoard = new Entity();
            scoreBoard.Transform.Position = new Vector2(725, 50);
            scoreBoard.AddComponent(new TextComponent
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Highscores" + "\n",
                Color = Color.Black,
                Offset = new Vector2(-55, 0)
            });
            // Kept in a variable so that the script below can replace its Text on each update.
            var scoreText = new TextComponent
            {
                Font = Content.Load<SpriteFont>("main_font"),
                Text = "Score",
                Color = Color.Black,
                Offset = new Vector2(-440, 100)
            };
            scoreBoard.AddComponent(scoreText);

            scoreBoard.AddComponent(new ScriptComponent
            {
                Action = (dt, self) => 
                {
                    String showScore = "";
                    // Scores are fetched, sorted and formatted again on every update rather than
                    // cached.
                    List<int> scores = ScoreBoard.GetScores();
                    // Sorting ascending and then reversing gives the highest score first.
                    scores.Sort();
                    scores.Reverse();
                    // The list stops after ten entries, or sooner if there are fewer scores; an
                    // empty list leaves the text blank.
                    for (int i = 0; i < scores.Count && i < 10; i++)
                    {
                        String score = (i+1).ToString() + ". " + scores[i].ToString();
                        // Half the spare width goes on the left, and PadRight(50) fills the rest.
                        // Example: "1. 420" has 6 characters, so paddingLeft is (50 - 6) / 2 = 22;
                        // the line is left-padded to 28 characters and then right-padded to 50.
                        int paddingLeft = 50 - score.Length;
                        paddingLeft /= 2;
                        showScore += score.PadLeft(paddingLeft + score.Length).PadRight(50) + "\n";
                    }

                    scoreText.Text = showScore;
                } 
            });

            AddEntity(background);
            AddEntity(gameManager);
            AddEntity(scoreBoard);

            base.Init();
        }

        public override void Unload()
        {
            // The looping sound ends here, and the next Init creates a new instance.
            instance.Stop();
            instance.Dispose();
            base.Unload();
            ClearEntities();
        }
    }
}
