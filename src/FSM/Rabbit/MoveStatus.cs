/*
 * Moves a rabbit along a navmesh path to a destination that must be set with SetModeDestination
 * before the state is entered. OnEnter either goes straight to idle when the rabbit is already
 * close, or starts the run animation and resets the path state. Update asks NavMeshBaker for a
 * path each frame until one is found. It then derives a travel time from the path length and
 * samples a Bezier curve by elapsed fraction, keeping y at 0. When the time runs out, the rabbit
 * is snapped to the last path point and switched to IdleStatus.
 */
using System;
using Framework;
using Framework.FSM;
using PathFinding;
using UnityEngine;

namespace FSM.Rabbit
{
    public class MoveStatus : Status
    {
        protected Vector3 desitination;
        protected global::Rabbit _rabbit;

        private bool isGetPath;
        protected float moveTime;
        protected Vector3[] path;
        public Vector3[] Path
        {
            get { return this.path; }
        }

        protected float timeCounter;
        private Vector3 prePoint;

        public MoveStatus(IFSM fsm) : base(fsm)
        {
            this._rabbit = (global::Rabbit)fsm;
        }

        public override void Update(float deltaTime)
        {
            if (!this.isGetPath)
            {
                // When no path is found the state stays put and retries on the next frame.
                if (!Singleton<NavMeshBaker>.Instance.GetPath(this._rabbit.transform.position, this.desitination, out this.path,
                    out float pathLength))
                {
                    return;
                }

                this.moveTime = CalculateMoveTime(pathLength);
                this.isGetPath = true;
                this.prePoint = this._rabbit.transform.position;
                // With a two-point path the rabbit only turns toward the destination here. The
                // curve is sampled from the next frame on, and no further turning happens.
                if (this.path.Length == 2)
                {
                    this._rabbit.transform.LookAt(this.desitination);
                    return;
                }
            }
            else
            {
                // Time advances by Time.deltaTime, not by the deltaTime argument.
                this.timeCounter += Time.deltaTime;
                if (this.timeCounter <= this.moveTime)
                {
                    if (this.path.Length == 2)
                    {
                        Vector3 finalPos = Curve.GetBezierPoint(this.path[0], this.path[1], this.timeCounter / this.moveTime);
                        finalPos.y = 0;
                        this._rabbit.transform.position = finalPos;
                        return;
                    }

                    Vector3 curvePos = Curve.GetBezierPoint(this.path, this.timeCounter / this.moveTime);
                    curvePos.y = 0;

                    this._rabbit.transform.position = curvePos;
                    // Turning only when the position changed keeps LookAt from receiving a zero
                    // movement direction.
                    if (this.prePoint != this._rabbit.transform.position)
                    {
                        Vector3 movementDirection = this._rabbit.transform.position - this.prePoint;
                        this._rabbit.transform.LookAt(this._rabbit.transform.position + movementDirection);
                    }

                    this.prePoint = this._rabbit.transform.position;
                }
                else
                {
                    // Placing the rabbit exactly on the last point makes it end on the path's end,
                    // whatever the last sampled fraction was.
                    Vector3 finalStep = this.path[this.path.Length - 1];
                    finalStep.y = 0;
                    this._rabbit.transform.position = finalStep;
                    this._rabbit.SwitchStatus(this._rabbit.IdleStatus);
                }
            }
        }

        public void SetModeDestination(Vector3 moveDestination)
        {
            this.desitination = moveDestination;
        }

        public override void OnEnter(params object[] args)
        {
            // A squared distance under 4 means closer than 2 units. For example, at 1.5 units
            // away, 2.25 < 4, so the rabbit idles without moving.
            if ((this._rabbit.transform.position - this.desitination).sqrMagnitude < 4)
            {
                this._rabbit.SwitchStatus(this._rabbit.IdleStatus);
            }
            else
            {
                this._rabbit.SetRunAnim();
                this._rabbit.IsMoving = true;

                this.isGetPath = false;
                this.timeCounter = 0;
            }
        }

        public override void OnExit()
        {
            this._rabbit.IsMoving = false;
            this._rabbit.EndRunAnim();
            // IsMoving, cleared above, lets EndMoveStatus treat a later call as having nothing to end.
            this.path = null;
        }

        protected float CalculateMoveTime(float length)
        {
            // The speed is scaled by a random factor between 0.9 and 1.1. For example, a length of
            // 10 at MoveSpeed 5 takes between about 1.82 and 2.22 seconds.
            return length / (this._rabbit.MoveSpeed * UnityEngine.Random.Range(0.9f, 1.1f));
        }
        
        public void EndMoveStatus()
        {
            // Does nothing once the move has ended; a move still waiting for its path is ended too.
            if (!this._rabbit.IsMoving)
            {
                return;
            }

            this._rabbit.SwitchStatus(this._rabbit.IdleStatus);
        }
    }
}
