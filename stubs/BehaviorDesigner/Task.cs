// Stand-in for BehaviorDesigner's Task, Action, Conditional, ParentTask, Composite and TaskStatus (the Behavior
// Designer package is not available here); see README. BehaviorTree.cs runs them.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    public abstract class Task
    {
        // Between OnStart and OnEnd.
        internal bool running;
        // The BehaviorTree frame in which the task last ended; a task is not started again in that frame.
        internal int endFrame = -1;

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd() { }

        public virtual void OnPause(bool paused) { }

        public virtual void OnBehaviorRestart() { }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    // Runs children one at a time: while CanExecute() holds, the child at CurrentChildIndex() runs to its end and
    // its status goes to OnChildExecuted. The parent ends with the status of the last child that ran.
    public abstract class ParentTask : Task
    {
        internal readonly List<Task> children = new List<Task>();
        internal Task activeChild;
        internal TaskStatus lastChildStatus;

        public virtual int MaxChildren()
        {
            return int.MaxValue;
        }

        public virtual bool CanExecute()
        {
            return false;
        }

        public virtual int CurrentChildIndex()
        {
            return 0;
        }

        public virtual void OnChildExecuted(TaskStatus childStatus) { }
    }

    public abstract class Composite : ParentTask { }
}
