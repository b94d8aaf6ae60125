/*
 * Plays every ParticleSystem under this object as one effect. OnPlayVfx starts them all and runs a
 * coroutine that checks each frame until none is playing, then recycles the effect. Pause and
 * resume act on all systems and toggle isRunning.
 */
using UnityEngine;

public class PariticleVfx : VfxBase
{
    private ParticleSystem[] allParticles;

    private void Awake()
    {
        allParticles = GetComponentsInChildren<ParticleSystem>();
    }

    protected override void OnPlayVfx()
    {
        for (int i = 0; i < allParticles.Length; i++)
        {
            allParticles[i].Play();
        }

        StartCoroutine(PlayVfx_IE());
    }

    private System.Collections.IEnumerator PlayVfx_IE()
    {
        while (true)
        {
            bool anyPlaying = false;

            for (int i = 0; i < allParticles.Length; ++i)
            {
                if (allParticles[i].isPlaying)
                {
                    anyPlaying = true;
                    break;
                }
            }

            // Paused systems report isPlaying as false, so isRunning is needed to tell a pause
            // from a finished effect. With no child systems this breaks on the first pass.
            if (!anyPlaying && isRunning)
                break;

            yield return null;
        }

        Recycle();
    }

    protected override void OnRecycle()
    {

    }

    public override void PauseVfx()
    {
        for (int i = 0; i < allParticles.Length; i++)
        {
            allParticles[i].Pause();
        }

        isRunning = false;
    }

    public override void ResumeVfx()
    {
        for (int i = 0; i < allParticles.Length; i++)
        {
            // Only paused systems are resumed; Play would restart one that had already finished.
            if (allParticles[i].isPaused)
            {
                allParticles[i].Play();
            }
        }

        isRunning = true;
    }
}
