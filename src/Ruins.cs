/*
 * Ruin sprite that removes itself when the guide system raises ClearRuinEvent. It waits a random
 * delay, fades its SpriteRenderer out with DOTween, then destroys its GameObject.
 */
using UnityEngine;
using DG.Tweening;
using Framework;

public class Ruins : MonoBehaviour
{
    private SpriteRenderer _renderer;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();

        // Each ruin subscribes itself; DestroyRuins, or OnDestroy for a ruin destroyed before the
        // event, removes the subscription.
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<GuideSystem>(Framework.Core.SystemFlag.Guide).ClearRuinEvent += this.DestroyRuins;
    }

    private void OnDestroy()
    {
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<GuideSystem>(Framework.Core.SystemFlag.Guide).ClearRuinEvent -= this.DestroyRuins;
    }

    public void DestroyRuins()
    {
        // Removing a handler that is no longer subscribed does nothing in C#, so the second
        // removal in OnDestroy has no effect.
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<GuideSystem>(Framework.Core.SystemFlag.Guide).ClearRuinEvent -= this.DestroyRuins;

        StartCoroutine(Clear_IE());
    }

    private System.Collections.IEnumerator Clear_IE()
    {
        // The delay of 0 to 0.5 seconds and the fade of 0.5 to 1 second differ per ruin, so ruins
        // cleared by the same event vanish at staggered times.
        yield return new UnityEngine.WaitForSeconds(Random.Range(0f, 0.5f));

        _renderer.DOFade(0, Random.Range(0.5f, 1)).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
