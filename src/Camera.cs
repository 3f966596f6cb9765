/*
 * Holds the global view offset and size; Game1 refreshes Scale from the viewport on each update.
 */
using Microsoft.Xna.Framework;

namespace FoxOnTheRun
{
    public static class Camera
    {
        public static Vector2 Position { get; set; }

        public static Vector2 Scale { get; set; }
    }
}
