/*
 * Position is the top-left corner sprites draw from, and Scale is their size.
 */
using Microsoft.Xna.Framework;

namespace FoxOnTheRun
{
    public class Transform
    {
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; }
        
        
    }
}
