using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 音频工厂
    /// </summary>
    public class AudioFactory : IFactory<AudioBase>
    {
        /// <summary>
        /// One queue for both audio types; the type is set again on every hand-out.
        /// </summary>
        private Queue<AudioBase> allAudioPool = new Queue<AudioBase>();

        public AudioBase GetInstance(params object[] args)
        {
            //for idx 0 为父transform（仅新实例化时使用）
            //for idx 1 为音频类型
            Transform parent = args[0] as Transform;
            AudioType audioType = (AudioType)args[1];
            AudioBase audioBase;
            if (allAudioPool.Count > 0)
            {
                audioBase = allAudioPool.Dequeue();
                audioBase.gameObject.SetActive(true);
            }
            else
            {
                audioBase = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("Audio", "Prefabs/Audio", parent, true)
                    .GetComponent<AudioBase>();
            }
            // The type decides which volume manager the source registers with in Use.
            audioBase.AudioType = audioType;
            audioBase.Use();
            return audioBase;
        }

        public void RecycleInstance(params object[] args)
        {
            //for idx 0 为音频
            AudioBase audioBase = args[0] as AudioBase;
            audioBase.OnRecycle();
            audioBase.gameObject.SetActive(false);
            allAudioPool.Enqueue(audioBase);
        }
    }
}
