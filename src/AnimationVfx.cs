/*
 * Animated effect whose pause and resume freeze and restore the Animator on the same object by
 * setting its speed to 0 and then back to 1.
 */
using UnityEngine;

public class AnimationVfx : VfxBase
{
    private Animator m_Animator;

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    protected override void OnPlayVfx()
    {
        
    }

    protected override void OnRecycle()
    {
        
    }

    public override void PauseVfx()
    {
        isRunning = false;
        m_Animator.speed = 0;
    }

    public override void ResumeVfx()
    {
        isRunning = true;
        m_Animator.speed = 1;
    }
}
