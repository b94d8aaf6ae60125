// Stand-in for BehaviorDesigner's BehaviorTree component and SharedVariable(s) (the Behavior Designer package is
// not available here); see README.
//
// The tree is the component's serialised field "Tree", written in a prefab description like this:
// { "type": "BehaviorTree", "fields": {
//     "StartWhenEnabled": false, "PauseWhenDisabled": false, "RestartWhenComplete": true,
//     "Tree": { "task": "Repeater", "fields": { "dict": [["RepeatForever", true]] }, "children": [
//       { "task": "Sequence", "children": [
//         { "task": "CarryProductFromFacility", "fields": { "dict": [["Rabbit", "Rabbit"]] } },
//         { "task": "WaitForSeconds", "fields": { "dict": [["Seconds", 0.5]] } } ] } ] } } }
// task: a Task class by name: the project's (global namespace, e.g. CarryProductFromFacility, CheckProductRemain,
//   WaitForSeconds), a built-in of BehaviorDesigner.Runtime.Tasks (Sequence, Selector, Repeater) or a full name.
// fields (optional; a Dictionary, so in the prefab's {"dict": [[name, value], ...]} form): the task's fields by
//   name, any access level. A field of a SharedVariable type takes the name of a tree variable: every task naming
//   it shares one variable, which SetVariable(name, value) replaces (the tasks then see the new one). Other fields
//   take JSON numbers, strings or bools converted to the field's type.
// children: the child tasks of a ParentTask (Composite, Sequence, ...), in order.
// Running: the tree starts on EnableBehavior (or when the component is enabled with StartWhenEnabled) with fresh
// task objects, and runs in the component's Update, once a frame: a task gets OnStart, then OnUpdate until it
// returns other than Running (resumed the next frame while Running), then OnEnd; a ParentTask runs the child at
// CurrentChildIndex() while CanExecute() holds, passes each child's status to OnChildExecuted and ends with the
// last one. A task that ended is not started again in the same frame (so loops wait for the next frame). When the
// root ends, RestartWhenComplete calls OnBehaviorRestart on every task and runs the root again the next frame;
// otherwise the tree stops. Disabling the component or its GameObject pauses the tree with PauseWhenDisabled
// (OnPause(true) on the running tasks; enabling or EnableBehavior resumes it with OnPause(false)) and stops it
// otherwise (OnEnd on the running tasks, innermost first); DisableBehavior does the same, and stops a paused tree
// without PauseWhenDisabled without resuming it. EnableBehavior on a running tree does nothing.
// StartWhenEnabled is true by default; with no Tree the component does nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable { }

    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }
    }

    [Serializable]
    public class TaskNode
    {
        public string task;
        public Dictionary<string, object> fields;
        public List<TaskNode> children;
    }

    public class BehaviorTree : MonoBehaviour
    {
        public bool StartWhenEnabled = true;
        public bool PauseWhenDisabled;
        public bool RestartWhenComplete;
        public TaskNode Tree;

        [NonSerialized] Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();
        [NonSerialized] List<(Task task, FieldInfo field, string name)> bindings = new List<(Task, FieldInfo, string)>();
        [NonSerialized] List<Task> tasks = new List<Task>();
        [NonSerialized] Task root;
        [NonSerialized] bool isRunning;
        [NonSerialized] bool isPaused;
        [NonSerialized] int frame;

        public void SetVariable(string name, SharedVariable item)
        {
            variables[name] = item;
            foreach (var binding in bindings)
            {
                if (binding.name == name)
                {
                    binding.field.SetValue(binding.task, item);
                }
            }
        }

        public void EnableBehavior()
        {
            if (isPaused)
            {
                isPaused = false;
                foreach (Task task in RunningTasks())
                {
                    task.OnPause(false);
                }
                return;
            }
            if (isRunning)
            {
                return;
            }
            tasks.Clear();
            bindings.Clear();
            root = Tree == null ? null : Create(Tree);
            isRunning = true;
        }

        public void DisableBehavior()
        {
            if (!isPaused || !PauseWhenDisabled)
            {
                isPaused = false;
                OnDisable();
            }
        }

        void OnEnable()
        {
            if (isPaused || StartWhenEnabled)
            {
                EnableBehavior();
            }
        }

        void OnDisable()
        {
            if (!isRunning)
            {
                return;
            }
            if (PauseWhenDisabled)
            {
                isPaused = true;
                foreach (Task task in RunningTasks())
                {
                    task.OnPause(true);
                }
                return;
            }
            List<Task> running = RunningTasks();
            for (int i = running.Count - 1; i >= 0; i--)
            {
                running[i].running = false;
                running[i].OnEnd();
            }
            isRunning = false;
        }

        void Update()
        {
            if (!isRunning || root == null)
            {
                return;
            }
            frame++;
            if (Run(root) == TaskStatus.Running)
            {
                return;
            }
            if (!RestartWhenComplete)
            {
                isRunning = false;
                return;
            }
            foreach (Task task in tasks)
            {
                task.OnBehaviorRestart();
            }
        }

        TaskStatus Run(Task task)
        {
            var parent = task as ParentTask;
            if (!task.running)
            {
                task.running = true;
                if (parent != null)
                {
                    parent.activeChild = null;
                    parent.lastChildStatus = TaskStatus.Inactive;
                }
                task.OnStart();
            }
            TaskStatus status;
            if (parent == null)
            {
                status = task.OnUpdate();
            }
            else
            {
                while (true)
                {
                    if (parent.activeChild == null)
                    {
                        if (!parent.CanExecute())
                        {
                            break;
                        }
                        parent.activeChild = parent.children[parent.CurrentChildIndex()];
                    }
                    if (!parent.activeChild.running && parent.activeChild.endFrame == frame)
                    {
                        return TaskStatus.Running;
                    }
                    TaskStatus childStatus = Run(parent.activeChild);
                    if (childStatus == TaskStatus.Running)
                    {
                        return TaskStatus.Running;
                    }
                    parent.activeChild = null;
                    parent.lastChildStatus = childStatus;
                    parent.OnChildExecuted(childStatus);
                }
                status = parent.lastChildStatus;
            }
            if (status != TaskStatus.Running)
            {
                task.running = false;
                task.endFrame = frame;
                task.OnEnd();
            }
            return status;
        }

        // The running tasks from the root down.
        List<Task> RunningTasks()
        {
            var running = new List<Task>();
            for (Task task = root; task != null && task.running; task = (task as ParentTask)?.activeChild)
            {
                running.Add(task);
            }
            return running;
        }

        Task Create(TaskNode node)
        {
            Assembly assembly = typeof(BehaviorTree).Assembly;
            Type type = assembly.GetType(node.task) ?? assembly.GetType("BehaviorDesigner.Runtime.Tasks." + node.task, true);
            var task = (Task)Activator.CreateInstance(type);
            if (node.fields != null)
            {
                foreach (var pair in node.fields)
                {
                    FieldInfo field = type.GetField(pair.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (typeof(SharedVariable).IsAssignableFrom(field.FieldType))
                    {
                        var name = (string)pair.Value;
                        if (!variables.ContainsKey(name))
                        {
                            variables[name] = (SharedVariable)Activator.CreateInstance(field.FieldType);
                        }
                        field.SetValue(task, variables[name]);
                        bindings.Add((task, field, name));
                    }
                    else
                    {
                        field.SetValue(task, pair.Value == null ? null : JToken.FromObject(pair.Value).ToObject(field.FieldType));
                    }
                }
            }
            if (node.children != null)
            {
                foreach (TaskNode child in node.children)
                {
                    ((ParentTask)task).children.Add(Create(child));
                }
            }
            tasks.Add(task);
            return task;
        }
    }
}
