using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 英雄工厂
/// </summary>
public class RabbitFactory : IFactory<Rabbit>
{

    /// <summary>
    /// Rabbits are pooled per prefab code.
    /// </summary>
    private Dictionary<string, Queue<Rabbit>> allRabbitsPool = new Dictionary<string, Queue<Rabbit>>();

    public Rabbit GetInstance(params object[] args)
    {
        string code = args[0] as string;
        // Parent is applied only when a new rabbit is loaded; reused rabbits keep their last
        // parent.
        Transform parent = args[1] as Transform;
        if (allRabbitsPool.TryGetValue(code, out Queue<Rabbit> pool)&&pool.Count>0)
        {
            var cacheRabbit = pool.Dequeue();
            cacheRabbit.gameObject.SetActive(true);
            return cacheRabbit;
        }

        GameObject go= SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance(code, "Prefabs/Rabbit",
            parent, true);
        return go.GetComponent<Rabbit>();
    }

    public void RecycleInstance(params object[] args)
    {
        Rabbit rabbit = args[0] as Rabbit;
        // Must be the same code passed to GetInstance, or the rabbit is pooled under a different
        // key.
        string code = args[1] as string;
        // Cleared before the behaviour is disabled so that a recycled rabbit's tree is ended, not
        // paused; a tree paused in layout mode (rabbit already inactive) is ended too.
        rabbit.SetPauseWhenDisable(false);
        rabbit.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().DisableBehavior();
        rabbit.gameObject.SetActive(false);
        if (allRabbitsPool.TryGetValue(code, out var pool))
        {
            pool.Enqueue(rabbit);
            return;
        }

        pool=new Queue<Rabbit>();
        pool.Enqueue(rabbit);
        allRabbitsPool.Add(code, pool);
    }
}
