/*
 * Global services that Scene's constructor copies, so set them before creating scenes.
 */
using Microsoft.Xna.Framework.Content;

namespace FoxOnTheRun
{
    public static class StaticServices
    {
        public static ContentManager Content { get; set; }
        public static SceneManager SceneManager { get; set; }
    }
}
