/*
 * Rabbit variant with a working flag. Ending work also replays the idle animation, and its lack
 * bubble shows a fixed sprite instead of the carried item.
 */
using Framework;
using UnityEngine;

public class TruckRabbit : Rabbit
{
    public Sprite lackProductSprite;

    public bool IsRabbitWorking { get; private set; } = false;

    public void SetRabbitEndWorking()
    {
        IsRabbitWorking = false;
        SetIdleAnim();
    }

    public void SetRabbitStartWorking()
    {
        IsRabbitWorking = true;
    }

    public override void ShowLackMatBubble()
    {
        WorldUIManager.Instance.ShowLackMatBubbleForRabbit(this, lackProductSprite);
    }
}
