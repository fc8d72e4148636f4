// Stand-in for UTAPI.Event of the usage tracking service's client: log() records the event in
// Event.Recorded (this process only) and sends nothing.
using System.Collections.Generic;
using UTEnum;

namespace UTAPI
{
    public class Event
    {
        public static readonly List<Event> Recorded = new List<Event>();

        public Events EventType { get; private set; }
        public Methods Method { get; private set; }

        public Event(Events eventType, Methods method)
        {
            EventType = eventType;
            Method = method;
        }

        public Dictionary<Params, string> Values { get; } = new Dictionary<Params, string>();

        /// <summary>
        /// Adds a value to the event; returns the event so calls can be chained.
        /// </summary>
        public Event push(Params name, string value)
        {
            Values[name] = value;
            return this;
        }

        public void log()
        {
            lock (Recorded)
            {
                Recorded.Add(this);
            }
        }
    }
}
