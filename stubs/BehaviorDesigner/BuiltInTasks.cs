// Stand-in for BehaviorDesigner's built-in Sequence, Selector and Repeater tasks (the Behavior Designer package is
// not available here); see README and BehaviorTree.cs.
namespace BehaviorDesigner.Runtime.Tasks
{
    // Runs the children in order until one ends with StopStatus; ends with the last child's status.
    public abstract class OrderedComposite : Composite
    {
        int index;
        TaskStatus status;

        protected abstract TaskStatus StopStatus { get; }

        public override void OnStart()
        {
            index = 0;
            status = TaskStatus.Inactive;
        }

        public override int CurrentChildIndex()
        {
            return index;
        }

        public override bool CanExecute()
        {
            return index < children.Count && status != StopStatus;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            index++;
            status = childStatus;
        }
    }

    // Runs the children in order until one fails.
    public class Sequence : OrderedComposite
    {
        protected override TaskStatus StopStatus => TaskStatus.Failure;
    }

    // Runs the children in order until one succeeds.
    public class Selector : OrderedComposite
    {
        protected override TaskStatus StopStatus => TaskStatus.Success;
    }

    // Runs its one child Count times, or for ever with RepeatForever; EndOnFailure stops at a failed run.
    public class Repeater : ParentTask
    {
        public int Count = 1;
        public bool RepeatForever;
        public bool EndOnFailure;

        int executed;
        TaskStatus status;

        public override int MaxChildren()
        {
            return 1;
        }

        public override void OnStart()
        {
            executed = 0;
            status = TaskStatus.Inactive;
        }

        public override bool CanExecute()
        {
            return (RepeatForever || executed < Count) && !(EndOnFailure && status == TaskStatus.Failure);
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            executed++;
            status = childStatus;
        }
    }
}
