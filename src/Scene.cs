/*
 * Holds a scene's entities and drives their lifecycle: Init initialises those added beforehand,
 * Update and Draw pass through to every entity, and Unload unloads them. While the scene is
 * running, adds and removes are queued and applied at the start of the next Update, so the entity
 * list never changes while a foreach walks it, which would otherwise throw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public class Scene
    {
        public ContentManager Content { get; }
        public SceneManager SceneManager { get; }
        private bool running;
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<Entity> entitiesToAdd = new List<Entity>();
        private readonly List<Entity> entitiesToRemove = new List<Entity>();

        public Scene()
        {
            Content = StaticServices.Content;
            SceneManager = StaticServices.SceneManager;
        }

        public virtual void Init()
        {
            foreach (var entity in entities)
            {
                entity.Init();
            }

            running = true;
        }

        public void AddEntity(Entity e)
        {
            if (running)
            {
                // Queued entities are initialised by Update when they join, unlike direct adds,
                // which wait for the scene's Init.
                entitiesToAdd.Add(e);
                return;
            }
            entities.Add(e);
            e.InScene = true;
        }

        public void RemoveEntity(Entity e)
        {
            if (running)
            {
                entitiesToRemove.Add(e);
                return;
            }
            entities.Remove(e);
            e.InScene = false;
        }
        
        public virtual void Unload()
        {
            foreach (var entity in entities)
            {
                entity.Unload();
            }
            running = false;
        }

        /// <summary>
        /// Only the live list is emptied; queued adds and removes still apply on the next Update.
        /// </summary>
        public void ClearEntities()
        {
            entities.Clear();
        }

        public IReadOnlyList<Entity> GetAllEntities()
        {
            // The read-only wrapper views the live list, so later adds and removes show through
            // it.
            return entities.AsReadOnly();
        }

        public virtual void Update(float deltaTime)
        {
            // Adds run before removes, so an entity added and removed in the same frame is
            // initialised, added, then removed and unloaded.
            foreach (var entity in entitiesToAdd)
            {
                entity.Init();
                entities.Add(entity);
                entity.InScene = true;
            }
            foreach (var entity in entitiesToRemove)
            {
                entities.Remove(entity);
                entity.InScene = false;
                entity.Unload();
            }
            entitiesToAdd.Clear();
            entitiesToRemove.Clear();

            foreach (var entity in entities)
            {
                entity.Update(deltaTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (var entity in entities)
            {
                entity.Draw(spriteBatch);
            }
        }
    }
}
