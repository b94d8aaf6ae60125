using PathFinding;
using UnityEngine;

/// <summary>
/// Like FSM.Rabbit.MoveStatus, but moves the rabbit in a straight line to the destination without
/// asking the NavMesh for a path, then switches to idle.
/// </summary>
public class MoveStraightStatus : FSM.Rabbit.MoveStatus
{
    public MoveStraightStatus(Framework.FSM.IFSM fsm) : base(fsm)
    {
    }

    public override void Update(float deltaTime)
    {
        // OnExit clears the path, so each entry starts a new line from where the rabbit stands.
        if (this.path == null)
        {
            this.path = new[] { this._rabbit.transform.position, this.desitination };
            this.moveTime = CalculateMoveTime(Vector3.Distance(this.path[0], this.path[1]));
            this._rabbit.transform.LookAt(this.desitination);
            return;
        }

        this.timeCounter += deltaTime;
        if (this.timeCounter <= this.moveTime)
        {
            Vector3 linePos = Curve.GetBezierPoint(this.path[0], this.path[1], this.timeCounter / this.moveTime);
            linePos.y = 0;
            this._rabbit.transform.position = linePos;
            return;
        }

        // Snaps to the destination so the rabbit ends exactly there.
        Vector3 finalStep = this.path[1];
        finalStep.y = 0;
        this._rabbit.transform.position = finalStep;
        this._rabbit.SwitchStatus(this._rabbit.IdleStatus);
    }
}
