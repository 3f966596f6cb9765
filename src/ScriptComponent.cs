/*
 * Runs a supplied delegate every update, passing the frame time and the component itself.
 */
using System;

namespace FoxOnTheRun
{
    class ScriptComponent : Component
    {
        public Action<float,ScriptComponent> Action { get; set; }
        public override void Update(float deltaTime)
        {
            Action?.Invoke(deltaTime, this);
        }
    }
}
