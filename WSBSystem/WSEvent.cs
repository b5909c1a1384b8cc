/*
 * Passes the system's two notices, a card insertion and an option change, to any subscribed
 * listener. NotifyOptionModify can be called from any code, but only code inside the assembly can
 * raise OnCardInserted.
 */
using System;
using System.Collections.Generic;

namespace WSBSystem
{
    public class CardEventArgs : EventArgs
    {
        public ulong ulRecogID;
        public List<WSCard> rCardList;
    }

    /// <summary>
    /// The notices of the system, to whoever listens.
    /// </summary>
    public class WSEvent
    {
        public delegate void EventCard(object sender, CardEventArgs e);
        public delegate void EventOption(object sender, OptionID id);

        public event EventCard OnCardInserted;
        public event EventOption OnOptionModify;

        public void NotifyOptionModify(object sender, OptionID id)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // check and the call cannot cause a null call.
            EventOption handler = OnOptionModify;
            if (handler != null)
                handler(sender, id);
        }

        internal void NotifyCardInserted(object sender, CardEventArgs e)
        {
            EventCard handler = OnCardInserted;
            if (handler != null)
                handler(sender, e);
        }
    }
}
