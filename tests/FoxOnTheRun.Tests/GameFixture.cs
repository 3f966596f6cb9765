using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FoxOnTheRun.Tests
{
    internal static class TestFolders
    {
        /// <summary>Points the application-data folder, and so the high-score file, at a fresh folder.</summary>
        [ModuleInitializer]
        internal static void UseFreshConfigFolder() =>
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);

        public static string ScoreFolder =>
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Roaming/FoxOnTheRun/";
    }

    /// <summary>
    /// Runs one real Game1 with Run(), as Program.Main does, on its own thread under Xvfb; tests
    /// read and change game state between frames through OnGame and give input through xdotool.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();
        private readonly Thread thread;
        private Game1 game;

        public GameFixture()
        {
            var started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                game = new Game1();
                game.Components.Add(new Hook(game, work));
                started.Set();
                game.Run();
                game.Dispose();
            });
            thread.Start();
            started.Wait();
            Until(() => StaticServices.SceneManager.CurrentScene is MenuScene);
        }

        /// <summary>
        /// Runs f on the game thread after the next frame's update and returns its value; on the
        /// game thread itself it runs f at once.
        /// </summary>
        public T OnGame<T>(Func<T> f)
        {
            if (Thread.CurrentThread == thread) return f();
            var done = new TaskCompletionSource<T>();
            work.Enqueue(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "the game stopped running frames");
            return done.Task.Result;
        }

        public void OnGame(Action a) => OnGame(() => { a(); return 0; });

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) OnGame(() => { });
        }

        /// <summary>Waits frame by frame until the condition holds; false after the timeout.</summary>
        public bool Until(Func<bool> condition, double seconds = 5)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
                if (OnGame(condition)) return true;
            return false;
        }

        public static Scene Scene => StaticServices.SceneManager.CurrentScene;

        public Entity Named(string name) => OnGame(() => Scene.GetAllEntities().First(e => e.Name == name));

        public Entity WithText(string text) => OnGame(() => Scene.GetAllEntities()
            .First(e => e.FindAllComponents<TextComponent>().Any(t => t.Text == text)));

        public Entity Player => Named("Player");

        internal PlayerComponent.State FoxState => OnGame(() => Player.FindComponent<PlayerComponent>().CurrentState);

        public bool IsOver => OnGame(() => WithText("Game Over").Active);

        public static Entity[] Obstacles => Scene.GetAllEntities()
            .Where(e => e is SimpleObstacle || e is RollingObstacle).ToArray();

        /// <summary>The obstacle nearest ahead, which both the fox and the hunter face first.</summary>
        public static Entity NextObstacle => Obstacles.OrderBy(o => o.Transform.Position.X).First();

        /// <summary>Adds a bullet to the running scene, as the hunter's Shoot does; on the game thread.</summary>
        internal static Bullet Fire(Vector2 at, Vector2 velocity)
        {
            var bullet = new Bullet { Velocity = velocity };
            bullet.Transform.Position = at;
            Scene.AddEntity(bullet);
            return bullet;
        }

        public void Open(SceneType type)
        {
            OnGame(() => StaticServices.SceneManager.SetScene(type, true));
            Frames(2);
        }

        /// <summary>Holds a key for a few frames, as a player's press does.</summary>
        public void Key(string key)
        {
            Xdo("keydown " + key);
            Thread.Sleep(150);
            Xdo("keyup " + key);
            Frames(2);
        }

        /// <summary>Clicks the middle of an entity's rectangle on the window.</summary>
        public void Click(Entity e)
        {
            var at = OnGame(() => game.Window.ClientBounds.Location.ToVector2()
                + e.Transform.Position + e.Transform.Scale / 2);
            Xdo($"mousemove {(int)at.X} {(int)at.Y}");
            Frames(2);
            Xdo("mousedown 1");
            Thread.Sleep(150);
            Xdo("mouseup 1");
            Frames(2);
        }

        public static void Xdo(string args)
        {
            using var p = Process.Start("xdotool", args);
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        public void Dispose()
        {
            // Back to the menu first, so no collider of a run stays registered for other tests.
            Open(SceneType.MenuScene);
            OnGame(() => game.Exit());
            thread.Join(TimeSpan.FromSeconds(20));
        }

        private class Hook : GameComponent
        {
            private readonly ConcurrentQueue<Action> work;

            public Hook(Game game, ConcurrentQueue<Action> work) : base(game) { this.work = work; }

            public override void Update(GameTime gameTime)
            {
                // Game1.Update ends with base.Update, so this runs after the frame's scene update
                // and collisions; work queued meanwhile waits for the next frame.
                for (int n = work.Count; n > 0 && work.TryDequeue(out var a); n--) a();
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
