/*
 * Base for tickable systems, where a running flag gates OnUpdate. StartSystem and ResumeSystem set
 * the flag, and PauseSystem and StopSystem clear it. Pausing and resuming only toggle the flag,
 * without calling OnStartSystem or OnStopSystem, and a system stays idle until StartSystem is
 * called.
 */
namespace Framework.Core
{
    public abstract class SystemBase
    {
        public abstract SystemFlag SystemFlag { get; }
        private bool isSystemRunning;
        protected abstract void OnUpdate(float deltaTime);

        protected abstract void OnStartSystem();

        protected abstract void OnStopSystem();

        public void Update(float deltaTime)
        {
            if (!isSystemRunning)
                return;

            OnUpdate(deltaTime);
        }

        public void PauseSystem()
        {
            isSystemRunning = false;
        }

        public void ResumeSystem()
        {
            isSystemRunning = true;
        }

        public void StartSystem()
        {
            isSystemRunning = true;
            OnStartSystem();
        }
        public void StopSystem()
        {
            OnStopSystem();
            isSystemRunning = false;
        }
    }

}
