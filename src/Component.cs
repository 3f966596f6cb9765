/*
 * Base class for behaviours attached to an Entity; the owner's Init, Unload, Update and Draw call
 * the matching virtual methods. Each instance copies the shared ContentManager and SceneManager
 * from StaticServices when it is constructed.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public abstract class Component
    {
        public string Id { get; set; }
        public Entity Owner { get; set; }

        public ContentManager Content { get; }
        public SceneManager SceneManager { get; }

        public Component()
        {
            this.Content = StaticServices.Content;
            this.SceneManager = StaticServices.SceneManager;
        }

        public virtual void Init() { }
        public virtual void Unload() { }
        public virtual void Update(float deltaTime) { }
        public virtual void Draw(SpriteBatch spriteBatch) { }
    }
}
