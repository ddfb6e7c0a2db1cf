/*
 * Reports whether each newly given value differs from the previous one and counts how many times
 * it did.
 */
using System;

namespace Torderel.Privomex.Custom.SapConv.Engine.Finance
{
    class Trigger
    {
        private object mOldState;
        private int mChangeCount;

        public Trigger()
        {
            this.mChangeCount = 0;
            this.mOldState = null;
        }

        public int ChangeCount {
            get {
                return this.mChangeCount;
            }
        }

        /// <summary>
        /// Neuen Wert melden und abprüfen, ob er verschieden ist vom alten.
        /// </summary>
        /// <param name="newValue">Wert</param>
        /// <returns>true, falls sich der Wert im Vergleich zum vorigen Aufruf von <c>HasChanged</c> verändert hat.</returns>
        public bool HasChanged(object newValue) {
            // The first value always counts as a change. Because null also marks the start state,
            // values around a null count again, e.g. A, A, null, A gives true, false, true, true
            // and ChangeCount 3.
            if (this.mOldState == null) {
                this.mOldState = newValue;
                this.mChangeCount++;
                return true;
            }
            if (this.mOldState.Equals(newValue)){
                return false;
            }
            this.mOldState = newValue;
            this.mChangeCount++;
            return true;
        }
    }
}
