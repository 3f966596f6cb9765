/*
 * Picks one frame from a fixed texture array based on accumulated time, going through every frame
 * once per AnimationDuration seconds. The constructor checks its arguments and calls Update(0) so
 * that CurrentTexture is set before the first real tick.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace FoxOnTheRun
{
    public class AnimatedTexture : ITextureProvider
    {
        public AnimatedTexture(Texture2D[] frames, float duration, int initialOffset = 0)
        {
            Offset = initialOffset;
            AnimationDuration = duration;
            animationFrames = frames;

            if (duration <= 0f)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (frames.Length == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            FrameCount = frames.Length;
            Update(0f);
        }

        public Texture2D CurrentTexture { get; private set; }
        public float AnimationDuration { get; set; }
        public int Offset { get; set; }
        public int CurrentFrame { get; private set; }
        public int FrameCount { get; }

        private readonly Texture2D[] animationFrames;
        private float elapsedTime;

        public void Update(float deltaTime)
        {
            // The frame index is the elapsed fraction of a cycle times the frame count, plus
            // Offset. Example: with 3 frames, a duration of 1 and an elapsed time of 0.5, this
            // gives 1.5 + 0, which truncates to frame 1.
            CurrentFrame = (int) (elapsedTime / AnimationDuration * animationFrames.Length + Offset);

            // A negative Offset is wrapped up into range first, because % keeps the sign of its
            // left operand.
            while (CurrentFrame < 0)
            {
                CurrentFrame += FrameCount;
            }

            CurrentFrame %= FrameCount;
            CurrentTexture = animationFrames[CurrentFrame];
            // Time is added after the frame is chosen, so the frame shown always reflects the time
            // before this delta.
            elapsedTime += deltaTime;
        }
    }
}
