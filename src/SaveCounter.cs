/*
 * Autosave timer. After Init it adds frame time on each Update and calls GameSave.SaveGame every
 * 30 seconds. PauseCouter stops the count without clearing it, and ResumeCounter continues from
 * where it stopped.
 */
using UnityEngine;
using Framework;

public class SaveCounter : Singleton<SaveCounter>
{
    public const float SavePerSeconds = 30;

    private float timeCounter;

    private bool isRunning = false;

    public void Init()
    {
        timeCounter = 0;
        isRunning = true;
    }

    private void Update()
    {
        if (!isRunning)
            return;

        timeCounter += Time.deltaTime;

        if (timeCounter >= SavePerSeconds)
        {
            TrySaveGame();
            // The counter is reset to 0 rather than reduced by 30, so an overshoot such as 30.02
            // seconds is dropped.
            timeCounter = 0;
        }
    }

    private void TrySaveGame()
    {
        GameSave.SaveGame();
    }

    public void PauseCouter()
    {
        isRunning = false;
    }

    public void ResumeCounter()
    {
        isRunning = true;
    }
}
