/*
 * Base for states of an IFSM machine: subclasses supply Update, OnEnter and OnExit, and
 * SwitchStatus hands the change to the owning machine. GetStatusInstance builds a state by
 * reflection from a class name under FSM.GameStatus in this assembly, passing the machine to its
 * constructor. An unknown name yields null.
 */
namespace Framework.FSM
{
    public abstract class Status
    {
        protected IFSM fsm;

        public Status(IFSM fsm)
        {
            this.fsm = fsm;
        }

        public abstract void Update(float deltaTime);

        /// <summary>
        /// when enter this status
        /// </summary>
        public abstract void OnEnter(params object[] args);

        /// <summary>
        /// when exit this status
        /// </summary>
        public abstract void OnExit();

        protected void SwitchStatus(Status status)
        {
            fsm.SwitchStatus(status);
        }

        public static Status GetStatusInstance(string statusName, IFSM ifsm)
        {
            statusName = "FSM.GameStatus." + statusName;
            return (Status)typeof(Status).Assembly.CreateInstance(statusName, false, System.Reflection.BindingFlags.Default, null, new object[] { ifsm }, System.Globalization.CultureInfo.CurrentCulture, null);
        }
    }
}
