/*
 * Raises OnClick when the left mouse button goes from released to pressed while the cursor is
 * inside the owner's Transform rectangle. If the button is already held when the component first
 * updates, it is ignored until released, so a press carried over from an earlier screen does not
 * click.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace FoxOnTheRun
{
    public class ButtonComponent : Component
    {
        public event Action<ButtonComponent> OnClick;

        private bool wasPressed;
        private bool isActive;

        public override void Update(float deltaTime)
        {
            var transform = Owner.Transform;

            var mouse = Mouse.GetState();

            var mousePressed = mouse.LeftButton == ButtonState.Pressed;

            if (!isActive && mousePressed)
            {
                return;
            }

            isActive = true;

            // This is true only on the first frame of a press, so holding the button does not
            // repeat the click.
            var pressStarted = mousePressed && !wasPressed;
            wasPressed = mousePressed;

            var hitbox = new Rectangle(
                (int)transform.Position.X,
                (int)transform.Position.Y,
                (int)transform.Scale.X,
                (int)transform.Scale.Y);

            bool hovering;

            if (Owner.IgnoreCamera)
            {
                hovering = hitbox.Contains(mouse.X, mouse.Y);
            }
            else
            {
                // For world-space buttons, the screen mouse position is shifted by the camera
                // position.
                hovering = hitbox.Contains(mouse.X + Camera.Position.X, mouse.Y + Camera.Position.Y);
            }

            if (pressStarted && hovering)
            {
                OnClick?.Invoke(this);
            }
        }


    }
}
