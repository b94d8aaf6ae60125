/*
 * Base for game states; the constructor casts the owning FSM to Game.
 */
using Framework;
using Framework.FSM;

namespace FSM.GameStatus
{
    public abstract class GameStatus : Status
    {
        protected Game _game;

        protected GameStatus(IFSM fsm) : base(fsm)
        {
            this._game = (Game)fsm;
        }
    }
}
