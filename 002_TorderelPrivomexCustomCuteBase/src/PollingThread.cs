/*
 * Asks for a state over and over, sleeping between queries. Through raiseNotify it reports
 * "Change" each time the state differs from the last one seen, and "Finished" once the state
 * equals the final state. The state comes from a stateQuery delegate passed to the constructor, or
 * from a subclass that overrides QueryState.
 */
using System;

namespace Torderel.Privomex.Custom.CuteBase
{
    /// <summary>
    /// A class that polls a state until it reaches a final state and reports every change. Can also be used as a base class.
    /// </summary>
    public class PollingThread : ThreadAdapter
    {

         
        /// <summary>
        /// Leaves the query unset, so QueryState returns null unless a subclass overrides it.
        /// </summary>
        public PollingThread()
        {
        }

        /// <summary>
        /// Regular ctor. Uses the delay Parameter as milliseconds to wait until next check
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="inspect"></param>
        /// <param name="finalState"></param>
        /// <param name="delay"></param>
        public PollingThread(notifyChange callback, stateQuery inspect, Object finalState, int delay)
            :
            base(callback)
        {
            _stateQuery = inspect;
            _finalState = finalState;
            _delay = delay;
        }

        

        public delegate Object stateQuery();

        protected stateQuery _stateQuery;
        protected Object _finalState;
        protected int _delay;  // miliseconds to wait between polling

        public virtual Object QueryState()
        {
            if (_stateQuery != null)
            {
                return _stateQuery();
            }

            return null;
        }

        /// <summary>
        /// Function that is wished by the base class ThreadAdapter. Id bascally created of its own Thread.
        /// </summary>
        public override void Execute()
        {
            // Every queried state must be non-null, since Equals is called on it; the comparison
            // uses the state object's Equals, so boxed numbers compare by value.
            Object currentState = QueryState();
            Object previousState = currentState;

            // If the first state already equals the final state, no sleep happens and only
            // "Finished" is raised.
            while (!currentState.Equals(_finalState))
            {
                System.Threading.Thread.Sleep(_delay);

                currentState = QueryState();
                // A change that appears and reverts within one delay is not seen, because only the
                // value at each query is compared with the last one reported.
                if (!previousState.Equals(currentState))
                {
                    raiseNotify("Change", currentState);
                    previousState = currentState;
                }
            }

            raiseNotify("Finished", currentState);
        }


    }
}
