/*
 * Keeps a list of running editable state machines, each pairing a target with the EditableFSM that
 * drives it, and advances every pair once per tick while the system is running. AddEditableFSM
 * starts the machine on its target before adding it, and it rejects a target already in the list.
 * RemoveEditableFSM drops the first pair whose target matches by reference. EditableFSMArgs binds
 * the two so that Run can pass the target back into the shared machine.
 */
using Framework.FSM;

namespace Framework.Core
{
    public class EditableFSMSystem : SystemBase
    {
        public override SystemFlag SystemFlag => SystemFlag.EditableFSM;

        private global::System.Collections.Generic.List<EditableFSMArgs> allRunningEditableFsms =
            new global::System.Collections.Generic.List<EditableFSMArgs>();

        protected override void OnUpdate(float deltaTime)
        {
            for (int i = 0; i < allRunningEditableFsms.Count; i++)
            {
                // Pairs run in list order. The shared EditableFSM holds no current node of its
                // own; each target stores its own.
                allRunningEditableFsms[i].Run(deltaTime);
            }
        }

        protected override void OnStartSystem()
        {

        }

        protected override void OnStopSystem()
        {

        }

        public void AddEditableFSM(IEditableFSM target, EditableFSM fsm)
        {
            for (int i = 0; i < allRunningEditableFsms.Count; i++)
            {
                if (allRunningEditableFsms[i].Target == target)
                {
                    UnityEngine.Debug.LogError("Repeat add same target! : " + target);
                    return;
                }
            }

            fsm.StartFSM(target);
            allRunningEditableFsms.Add(new EditableFSMArgs(target, fsm));
        }

        public void RemoveEditableFSM(object target)
        {
            for (int i = 0; i < allRunningEditableFsms.Count; i++)
            {
                if (allRunningEditableFsms[i].Target == target)
                {
                    allRunningEditableFsms.RemoveAt(i);
                    return;
                }
            }
        }
    }

    public class EditableFSMArgs
    {
        public readonly IEditableFSM Target;
        public EditableFSM Fsm;
        public EditableFSMArgs(IEditableFSM target, EditableFSM fsm)
        {
            Target = target;
            Fsm = fsm;
        }

        public void Run(float deltaTime)
        {
            Fsm.Run(deltaTime, Target);
        }

        public override string ToString()
        {
            return Target.ToString();
        }
    }
}
