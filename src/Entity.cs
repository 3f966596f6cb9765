/*
 * Represents a game object that owns a Transform and an ordered list of components. It forwards
 * Init, Unload, Update and Draw to each component in the order the components were added.
 * UpdateActive and DrawActive gate the per-frame calls separately, and Active sets both. The
 * lookup helpers match components by exact runtime type, optionally also by Id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace FoxOnTheRun
{
    public class Entity
    {
        public string Name { get; set; }

        public bool UpdateActive { get; set; } = true;
        public bool DrawActive { get; set; } = true;
        /// <summary>
        /// When true, Transform is in screen space, and the collision and button code add the
        /// camera position to map it into world space.
        /// </summary>
        public bool IgnoreCamera = false;
        public bool Active
        {
            // This reads true if either flag is set, and a set writes both flags.
            get => this.UpdateActive || this.DrawActive;
            set
            {
                this.UpdateActive = value;
                this.DrawActive = value;
            }
        }

        public bool InScene { get; set; }

        public ContentManager Content { get; }
        public SceneManager SceneManager { get; }

        public Transform Transform { get; } = new Transform();

        private readonly List<Component> components = new List<Component>();

        public Entity()
        {
            this.Content = StaticServices.Content;
            this.SceneManager = StaticServices.SceneManager;
        }

        public virtual void Init()
        {
            // Components must not be added or removed while these loops run, because enumerating a
            // List that is being modified throws InvalidOperationException.
            foreach (var component in components)
            {
                component.Init();
            }
        }

        public virtual void Unload()
        {
            foreach (var component in components)
            {
                component.Unload();
            }
        }

        public void Update(float deltaTime)
        {
            if (!this.UpdateActive)
            {
                return;
            }

            foreach (var component in components)
            {
                component.Update(deltaTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!this.DrawActive)
            {
                return;
            }

            foreach (var component in components)
            {
                component.Draw(spriteBatch);
            }
        }

        public void AddComponent(Component component)
        {
            components.Add(component);
            // This only attaches the component; its Init runs when Entity.Init runs.
            component.Owner = this;
        }

        public bool RemoveComponent(Component component)
        {
            var result = components.Remove(component);

            if (result)
            {
                // Owner is cleared only when the component was actually in the list, and Unload is
                // not called.
                component.Owner = null;
            }

            return result;
        }

        public TComponent FindComponent<TComponent>() where TComponent : Component
        {
            var type = typeof(TComponent);

            foreach (var comp in components)
            {
                // The type must match exactly, so a subclass of TComponent is not found. The first
                // match is returned, or null if there is none.
                if (comp.GetType() == type)
                {
                    return (TComponent) comp;
                }
            }

            return null;
        }

        public List<TComponent> FindAllComponents<TComponent>() where TComponent : Component
        {
            List<TComponent> comps = new List<TComponent>();

            var type = typeof(TComponent);

            foreach (var comp in components)
            {
                // Uses the same exact-type rule and returns an empty list when nothing matches.
                if (comp.GetType() == type)
                {
                    comps.Add((TComponent) comp);
                }
            }

            return comps;
        }

        public TComponent FindComponent<TComponent>(string id) where TComponent : Component
        {
            var type = typeof(TComponent);

            foreach (var comp in components)
            {
                // Both the type and the Id must match, and the Id comparison is a plain string
                // equality.
                if (comp.GetType() == type 
                    && comp.Id == id)
                {
                    return (TComponent)comp;
                }
            }

            return null;
        }

        public void ClearComponents()
        {
            // Drops all components without calling their Unload; Bullet calls base.Unload before
            // this.
            components.Clear();
        }
    }
}
