/*
 * Registry of systems, held in a flag-keyed dictionary for lookup, pause and resume, and in a list
 * that fixes tick order, which is registration order. RegistSystem starts a system immediately, so
 * it is ticked from the next Update. UnregistSystem stops the system and then removes it from both
 * collections.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Core
{
    public class System
    {
        public CALRENOFrame CalrenoFrame { get; }

        private Dictionary<SystemFlag, SystemBase> allRegistedSystemDictionary = new Dictionary<SystemFlag, SystemBase>();
        private List<SystemBase> allRegistedSystems = new List<SystemBase>();

        public System(CALRENOFrame calrenoFrame)
        {
            CalrenoFrame = calrenoFrame;
        }

        public void Update(float deltaTime)
        {
            for (int i = 0; i < allRegistedSystems.Count; i++)
            {
                // Each SystemBase skips OnUpdate itself while paused, so paused systems stay in
                // this list.
                allRegistedSystems[i].Update(deltaTime);
            }
        }

        public void RegistSystem(SystemBase systemBase)
        {
            allRegistedSystemDictionary[systemBase.SystemFlag] = systemBase;
            allRegistedSystems.Add(systemBase);
            systemBase.StartSystem();
        }

        /// <summary>
        /// The flag must be registered; otherwise the dictionary indexer throws
        /// KeyNotFoundException before anything is stopped.
        /// </summary>
        public void UnregistSystem(SystemFlag systemFlag)
        {
            allRegistedSystemDictionary[systemFlag].StopSystem();
            allRegistedSystems.Remove(allRegistedSystemDictionary[systemFlag]);
            allRegistedSystemDictionary.Remove(systemFlag);
        }

        public void PauseSystem(SystemFlag systemFlag)
        {
            // Unknown flags are ignored here and in ResumeSystem.
            if (allRegistedSystemDictionary.TryGetValue(systemFlag, out var system))
            {
                system.PauseSystem();
            }
        }

        public void ResumeSystem(SystemFlag systemFlag)
        {
            if (allRegistedSystemDictionary.TryGetValue(systemFlag, out var system))
            {
                system.ResumeSystem();
            }
        }

        public T GetSystem<T>(SystemFlag systemFlag) where T : SystemBase
        {
            if (allRegistedSystemDictionary.TryGetValue(systemFlag, out var baseData))
            {
                return (T)baseData;
            }

            return null;
        }
    }
}
