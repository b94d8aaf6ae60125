/*
 * Builds the System, Model and View registries when InitComponent runs, handing itself to each.
 * Unity's per-frame Update then ticks only the System registry with Time.deltaTime; Model and View
 * are never ticked.
 */
using Framework.Core;
using UnityEngine;

namespace Framework.Core
{
    public class CALRENOFrame : SingletonDontDestroy<CALRENOFrame>
    {
        public System System { get; private set; }
        public Model Model { get; private set; }
        public View View { get; private set; }

        protected override void InitComponent()
        {
            base.InitComponent();
            System = new System(this);
            Model = new Model(this);
            View = new View(this);
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            System.Update(deltaTime);
        }
    }
}
