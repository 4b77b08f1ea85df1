/*
 * Holds an event's type key and target, both fixed at construction; EventDispatcher uses the type
 * as the key that selects which per-type listeners receive the event.
 */
namespace Common.EventSystem
{
    public class BaseEvent
    {
        private readonly object _type;
        private readonly object _target;

        public object Type
        {
            get
            {
                return _type;
            }
        }

        public BaseEvent(object eventType, object target)
        {
            _type = eventType;
            _target = target;
        }

        public object Target
        {
            get
            {
                return _target;
            }
        }
    }
}
