// Stand-in for UnityEngine's ParticleSystem (the Unity engine is not available here); see README.
// No particles: a system plays for `duration` seconds of game time (forever when `loop`), then stops by itself.
// Prefab description fields: "duration" (default 5) and "loop" (default true), as in Unity's main module.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float duration = 5f;

        [SerializeField]
        private bool loop = true;

        bool started;
        bool paused;
        float elapsed;
        float resumedAt;

        float Elapsed { get { return elapsed + (started && !paused ? Time.time - resumedAt : 0f); } }

        public bool isPlaying { get { return started && !paused && (loop || Elapsed < duration); } }

        public bool isPaused { get { return paused; } }

        // Resumes a paused system; restarts one that has finished; a playing one goes on.
        public void Play()
        {
            if (isPlaying)
                return;
            if (!paused)
                elapsed = 0f;
            started = true;
            paused = false;
            resumedAt = Time.time;
        }

        public void Pause()
        {
            if (!isPlaying)
                return;
            elapsed = Elapsed;
            paused = true;
        }
    }
}
