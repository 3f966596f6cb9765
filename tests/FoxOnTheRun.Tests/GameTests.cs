/*
 * Plays the game's jobs end to end in the real window. Keys and clicks go in through
 * GameFixture.Xdo, game.Key and game.Click. The tests then wait with game.Until or step with
 * game.Frames, and check entity state read inside game.OnGame. The helpers X, Shows and In wrap
 * those reads so each check stays one line. The shared "Game" fixture means each test opens the
 * scene it needs first, and returns to the menu where the job ends there.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace FoxOnTheRun.Tests
{
    /// <summary>
    /// The jobs, played in the real window: clicks and keys come through X, as a player's do.
    /// </summary>
    [Collection("Game")]
    public class GameTests
    {
        private readonly GameFixture game;

        public GameTests(GameFixture game) => this.game = game;

        /// <summary>
        /// Reads an entity's X inside OnGame, so positions taken a number of frames apart can be
        /// compared.
        /// </summary>
        private float X(Entity e) => game.OnGame(() => e.Transform.Position.X);

        /// <summary>
        /// True when the entity carrying this text is active; this is how the pause and game-over
        /// overlays are seen.
        /// </summary>
        private bool Shows(string text) => game.OnGame(() => game.WithText(text).Active);

        /// <summary>
        /// Polls with Until until the current scene is TScene.
        /// </summary>
        private bool In<TScene>() => game.Until(() => GameFixture.Scene is TScene);

        [Fact]
        public void StartShowsTheMenuAndEachButtonOpensItsScene()
        {
            game.Open(SceneType.MenuScene);
            // The menu's music must be looped and already playing.
            Assert.True(game.OnGame(() => ((MenuScene)GameFixture.Scene).instance is { IsLooped: true, State: SoundState.Playing }));

            // Each button opens its screen and Escape brings back the menu, ready for the next
            // button; the name is passed as the assertion message.
            foreach (var (button, screen) in new[] { ("Anleitung", typeof(InstructionScene)),
                         ("Credits", typeof(CreditScene)), ("Highscore", typeof(Highscore)) })
            {
                game.Click(game.WithText(button));
                Assert.True(game.Until(() => GameFixture.Scene.GetType() == screen), button);
                game.Key("Escape");
                Assert.True(In<MenuScene>(), button);
            }

            game.Click(game.WithText("Start Game"));
            Assert.True(In<MainScene>());
        }

        [Fact]
        public void TheFoxRunsFasterWithCameraGroundAndScoreAndObeysItsKeys()
        {
            game.Open(SceneType.MainScene);
            Assert.True(game.OnGame(() => ((MainScene)GameFixture.Scene).instance.State == SoundState.Playing));
            var player = game.Player;
            var body = game.OnGame(() => player.FindComponent<RigidBodyComponent>());
            // The starting speed, compared after 30 frames to show the fox speeds up.
            var firstSpeed = game.OnGame(() => body.Velocity.X);
            game.Frames(30);
            game.OnGame(() =>
            {
                var x = player.Transform.Position.X;
                Assert.True(x > 150);
                Assert.True(body.Velocity.X > firstSpeed);
                // The camera follows the position the fox had at the start of this frame.
                Assert.InRange(x - 800 - Camera.Position.X, 0, 5);
                // The ground stays exactly 1000 left of the fox, so it moves with it.
                Assert.Equal(x - 1000, game.Named("Ground").Transform.Position.X);
                // The second text component of the Score entity holds the number.
                var score = game.WithText("Score").FindAllComponents<TextComponent>()[1];
                // The score is X / 10 rounded with "0"; at X 1236 it reads "124".
                Assert.Equal((x / 10).ToString("0"), score.Text.Trim());
                // No obstacle may lie within 300 right of the camera's left edge this early in the
                // run.
                Assert.All(GameFixture.Obstacles, o => Assert.True(o.Transform.Position.X > Camera.Position.X + 300));
            });

            GameFixture.Xdo("keydown x");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.Rolling));
            GameFixture.Xdo("keyup x");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.Running));

            // The first shot waits 1.5 s into the run, so C is held until it comes.
            GameFixture.Xdo("keydown c");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.PewPew));
            GameFixture.Xdo("keyup c");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.Running));

            var groundY = game.OnGame(() => player.Transform.Position.Y);
            // Space switches the fox to Jumping at once, and it must then rise more than 100 above
            // the ground height.
            game.Key("space");
            Assert.Equal(PlayerComponent.State.Jumping, game.FoxState);
            Assert.True(game.Until(() => player.Transform.Position.Y < groundY - 100));
        }

        [Fact]
        public void TheHunterKeepsItsGapAndShootsTheFoxWhenNoObstacleIsNear()
        {
            game.Open(SceneType.MainScene);
            var hunter = game.Named("Hunter");
            float Centre(Entity e) => e.Transform.Position.X + e.Transform.Scale.X / 2;
            // The gap between the centres settles 300 wider than it starts, 720.5 + 300, give or
            // take the hunter's 10 and the step the fox runs before the hunter measures.
            Assert.True(game.Until(() => Math.Abs(Centre(game.Player) - Centre(hunter) - 1020.5f) <= 15));
            // Waits for the hunter's first bullet.
            Assert.True(game.Until(() => GameFixture.Scene.GetAllEntities().Any(e => e is Bullet)));
            game.OnGame(() =>
            {
                var fox = game.Player.Transform.Position.X;
                // At that moment no obstacle lies within 800 ahead of the fox, which is the case
                // in which the hunter aims at the fox.
                Assert.All(GameFixture.Obstacles, o => Assert.True(o.Transform.Position.X < fox || o.Transform.Position.X > fox + 800));
                // Aimed down at the fox's middle; a shot at a rolling tree flies level.
                Assert.True(GameFixture.Scene.GetAllEntities().OfType<Bullet>().Single().Velocity.Y > 0);
            });
            // The shot must end the run.
            Assert.True(game.Until(() => game.IsOver));
        }

        [Fact]
        public void AHitFreezesTheRunAndSavesTheScoreShown()
        {
            game.Open(SceneType.MainScene);
            // The count of saved scores before this run, so exactly one new score can be found.
            var before = ScoreBoard.GetScores().Count;
            game.Frames(20);
            game.OnGame(() =>
            {
                // Six tenths past a whole score, so the score shown is rounded up.
                var fox = game.Player.Transform;
                // At fox X 1234.5, Floor(123.45) * 10 + 6 gives 1236. That shows as 123.6, rounded
                // to "124".
                fox.Position = new Vector2(MathF.Floor(fox.Position.X / 10) * 10 + 6, fox.Position.Y);
                // Putting the first simple obstacle on the fox ends the run.
                GameFixture.Obstacles.OfType<SimpleObstacle>().First().Transform.Position = fox.Position;
            });
            Assert.True(game.Until(() => game.IsOver));
            Assert.True(Shows("Menu"));

            var player = game.Player;
            var x = X(player);
            game.Frames(20);
            // Twenty frames after the hit the fox has not moved, so the run is frozen.
            Assert.Equal(x, X(player));
            var shown = game.OnGame(() => game.WithText("Score").FindAllComponents<TextComponent>()[1].Text.Trim());
            var scores = ScoreBoard.GetScores();
            Assert.Equal(before + 1, scores.Count);
            // The saved score is the rounded number on screen, not the raw X / 10.
            Assert.Equal(shown, scores.Last().ToString());

            game.Click(game.WithText("Menu"));
            Assert.True(In<MenuScene>());
        }

        [Fact]
        public void EscapePausesAndContinueOrEscapeResumesAndMenuLeaves()
        {
            game.Open(SceneType.MainScene);
            game.Frames(10);
            var player = game.Player;
            var hunter = game.Named("Hunter");

            game.Key("Escape");
            Assert.True(Shows("Paused") && Shows("Continue") && Shows("Menu"));
            var x = X(player);
            var hunterX = X(hunter);
            // While paused, neither the fox nor the hunter may move for 20 frames.
            game.Frames(20);
            Assert.Equal(x, X(player));
            Assert.Equal(hunterX, X(hunter));

            game.Click(game.WithText("Continue"));
            Assert.False(Shows("Paused"));
            // Continue hides the overlay and the fox runs on.
            Assert.True(game.Until(() => player.Transform.Position.X > x));

            game.Key("Escape");
            Assert.True(Shows("Paused"));
            // A second Escape resumes as Continue does, and the fox updates again.
            game.Key("Escape");
            Assert.False(Shows("Paused"));
            Assert.True(game.OnGame(() => player.UpdateActive));

            // Menu on the pause overlay leaves for the menu scene.
            game.Key("Escape");
            game.Click(game.WithText("Menu"));
            Assert.True(In<MenuScene>());
        }

        [Fact]
        public void HighscoreShowsTheTenBestOfTheFileHighestFirst()
        {
            Directory.CreateDirectory(TestFolders.ScoreFolder);
            // Thirteen lines: twelve numbers and one that is not a number.
            File.WriteAllLines(TestFolders.ScoreFolder + "Highscores.dat", new[] { "5", "120", "not a score", "7", "1", "88", "3", "42", "9", "64", "2", "77", "30" });

            game.Open(SceneType.HighScore);
            // The last text component of the scene holds the list, one entry per line.
            var lines = game.OnGame(() => GameFixture.Scene.GetAllEntities()
                .SelectMany(e => e.FindAllComponents<TextComponent>()).Last().Text)
                .Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim());
            // The bad line is skipped, and the twelve numbers are sorted highest first and cut to
            // ten, so 2 and 1 drop out.
            Assert.Equal(new[] { "1. 120", "2. 88", "3. 77", "4. 64", "5. 42", "6. 30", "7. 9", "8. 7", "9. 5", "10. 3" }, lines);
        }
    }
}
