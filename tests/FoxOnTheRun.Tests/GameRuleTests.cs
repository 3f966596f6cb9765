/*
 * Checks game rules in the one running game that GameFixture holds. Each test opens a scene with
 * game.Open. It then changes entities inside game.OnGame, or presses keys through GameFixture.Xdo.
 * It moves time on with game.Frames, or polls with game.Until, and reads results back through
 * OnGame. The "Game" collection makes xUnit run these tests one after another with GameTests on
 * the same fixture, so every test first opens the scene it needs rather than trusting where the
 * last one stopped.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace FoxOnTheRun.Tests
{
    /// <summary>
    /// The rules under the jobs that only the running game joins: scene switching, the hits, the
    /// bullets, the hunter and the world that keeps up with the fox.
    /// </summary>
    [Collection("Game")]
    public class GameRuleTests
    {
        /// <summary>
        /// The single fixture that xUnit injects for the "Game" collection; every test drives the
        /// same game through it.
        /// </summary>
        private readonly GameFixture game;

        public GameRuleTests(GameFixture game) => this.game = game;

        /// <summary>
        /// The fixture's current scene; every read here happens inside OnGame.
        /// </summary>
        private static Scene Scene => GameFixture.Scene;

        [Fact]
        public void SceneSwitchWaitsForTheNextUpdateAndTheSameSceneReloadsOnlyWhenAsked()
        {
            game.Open(SceneType.MenuScene);
            // SetScene only queues the switch, so the same OnGame call still sees the menu.
            Assert.True(game.OnGame(() =>
            {
                StaticServices.SceneManager.SetScene(SceneType.CreditScene);
                return Scene is MenuScene;
            }));
            // One frame is enough for the queued credit scene to take over.
            game.Frames(1);
            Assert.IsType<CreditScene>(game.OnGame(() => Scene));

            // The credit scene's sound instance stands for the scene object. A plain SetScene to
            // the scene already shown keeps that object. Passing true builds it again, which gives
            // a new instance.
            var music = game.OnGame(() => ((CreditScene)Scene).instance);
            game.OnGame(() => StaticServices.SceneManager.SetScene(SceneType.CreditScene));
            game.Frames(2);
            Assert.Same(music, game.OnGame(() => ((CreditScene)Scene).instance));
            game.OnGame(() => StaticServices.SceneManager.SetScene(SceneType.CreditScene, true));
            game.Frames(2);
            Assert.NotSame(music, game.OnGame(() => ((CreditScene)Scene).instance));
        }

        [Fact]
        public void ScreensAreBuiltAnewOnEveryVisit()
        {
            // Counts the sprite, text and script components over all entities of the current
            // scene.
            int Parts() => Scene.GetAllEntities().Sum(e => e.FindAllComponents<SpriteComponent>().Count
                + e.FindAllComponents<TextComponent>().Count + e.FindAllComponents<ScriptComponent>().Count);

            // Leaving each screen for the menu and coming back must give the same count, so a
            // second visit neither keeps nor doubles what the first visit built.
            foreach (var screen in new[] { SceneType.CreditScene, SceneType.InstructionScene, SceneType.HighScore })
            {
                game.Open(screen);
                var first = game.OnGame(Parts);
                game.Open(SceneType.MenuScene);
                game.Open(screen);
                Assert.Equal(first, game.OnGame(Parts));
            }
        }

        [Fact]
        public void ShootingDestroysBulletsAndRollingPassesRollingTreesOnly()
        {
            game.Open(SceneType.MainScene);
            // C is held until the fox reaches PewPew, then released.
            GameFixture.Xdo("keydown c");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.PewPew));
            GameFixture.Xdo("keyup c");
            // A bullet placed at (-60, 80) from the fox and moving right at 600 must be gone
            // within 10 frames, and the run must go on.
            var bullet = game.OnGame(() =>
                GameFixture.Fire(game.Player.Transform.Position + new Vector2(-60, 80), new Vector2(600, 0)));
            game.Frames(10);
            Assert.False(game.OnGame(() => Scene.GetAllEntities().Contains(bullet)));
            Assert.False(game.IsOver);

            // While the fox rolls, the first rolling obstacle moved onto it does not end the run.
            // Once X is released, the run must end within Until's 0.5 limit.
            GameFixture.Xdo("keydown x");
            Assert.True(game.Until(() => game.FoxState == PlayerComponent.State.Rolling));
            game.OnGame(() => GameFixture.Obstacles.OfType<RollingObstacle>().First().Transform.Position =
                game.Player.Transform.Position);
            game.Frames(10);
            Assert.False(game.IsOver);
            GameFixture.Xdo("keyup x");
            Assert.True(game.Until(() => game.IsOver, 0.5));
        }

        [Fact]
        public void BulletsVanishOnGroundObstaclesAndLeavingTheView()
        {
            game.Open(SceneType.MainScene);
            // Four bullets: one falling from y 700 at 400 ahead of the fox, one resting inside the
            // first obstacle, one 100 left of the camera moving further left, and one still in the
            // air at y 100.
            var bullets = game.OnGame(() =>
            {
                var fox = game.Player.Transform.Position;
                return new[]
                {
                    GameFixture.Fire(new Vector2(fox.X + 400, 700), new Vector2(0, 300)),
                    GameFixture.Fire(GameFixture.Obstacles[0].Transform.Position + new Vector2(80, 50), Vector2.Zero),
                    GameFixture.Fire(new Vector2(Camera.Position.X - 100, 300), new Vector2(-100, 0)),
                    GameFixture.Fire(new Vector2(fox.X + 400, 100), Vector2.Zero),
                };
            });
            game.Frames(30);
            // After 30 frames only the still bullet in open air is left in the scene.
            Assert.Equal(new[] { false, false, false, true }, game.OnGame(() => bullets.Select(b => b.InScene).ToArray()));
        }

        [Fact]
        public void TheHunterJumpsObstaclesAheadAndShootsRollingTreesNearTheFox()
        {
            game.Open(SceneType.MainScene);
            var hunter = game.Named("Hunter");
            // The hunter's standing height, compared with later to see it rise.
            var standY = game.OnGame(() => hunter.Transform.Position.Y);
            // An obstacle 175 ahead of the hunter must make it switch to Jumping and rise more
            // than 50 above where it stood.
            game.OnGame(() =>
            {
                var next = GameFixture.NextObstacle;
                next.Transform.Position = new Vector2(hunter.Transform.Position.X + 175, next.Transform.Position.Y);
            });
            Assert.True(game.Until(() => hunter.FindComponent<HunterComponent>().CurrentState == HunterComponent.State.Jumping, 1));
            Assert.True(game.Until(() => hunter.Transform.Position.Y < standY - 50, 1));

            // A fresh run. After 60 frames the next obstacle must be a rolling one, and moving it
            // 450 ahead of the fox must draw one hunter bullet with no vertical speed.
            game.Open(SceneType.MainScene);
            game.Frames(60);
            game.OnGame(() =>
            {
                var next = GameFixture.NextObstacle;
                Assert.IsType<RollingObstacle>(next);
                next.Transform.Position = new Vector2(game.Player.Transform.Position.X + 450, next.Transform.Position.Y);
            });
            Assert.True(game.Until(() => Scene.GetAllEntities().Any(e => e is Bullet), 3));
            Assert.Equal(0, game.OnGame(() => Scene.GetAllEntities().OfType<Bullet>().Single().Velocity.Y));
        }

        [Fact]
        public void EveryRunLaysTheSameObstaclesAndTheWorldKeepsUpWithTheFox()
        {
            // The X of every obstacle, in the fixture's order.
            float[] Layout() => game.OnGame(() => GameFixture.Obstacles.Select(o => o.Transform.Position.X).ToArray());
            game.Open(SceneType.MainScene);
            var first = Layout();
            // A fast fox widens the gaps between obstacles for the rest of that run.
            game.OnGame(() => game.Player.FindComponent<RigidBodyComponent>().Velocity = new Vector2(1000, 0));
            game.Frames(30);
            // Reopening the main scene must lay the same X positions as the first run, so the
            // widened gaps end with their run.
            game.Open(SceneType.MainScene);
            Assert.Equal(first, Layout());

            // After the fox jumps to X 30000, every obstacle must lie right of the camera. The
            // camera must sit at 30000 - 800 = 29200, within 29000 to 29300. One Background entity
            // must span from the camera's left edge to at least 1600 right of it, with Scale.X as
            // its width.
            game.OnGame(() => game.Player.Transform.Position = new Vector2(30000, game.Player.Transform.Position.Y));
            Assert.True(game.Until(() => GameFixture.Obstacles.All(o => o.Transform.Position.X > Camera.Position.X), 1));
            game.OnGame(() =>
            {
                Assert.InRange(Camera.Position.X, 29000, 29300);
                Assert.Contains(Scene.GetAllEntities().Where(e => e.Name == "Background"), b =>
                    b.Transform.Position.X <= Camera.Position.X
                    && b.Transform.Position.X + b.Transform.Scale.X >= Camera.Position.X + 1600);
            });
        }
    }
}
