/*
 * Wraps one scheduler message value so it can pass through the generic MessageQueue, which accepts
 * only reference types.
 */
namespace Aldavo.Cache
{
    public class ScedulerMessageItem
    {
        private EScedulerMessage m_message;
        public EScedulerMessage Message 
        { 
            get{ return m_message; }
            set{ m_message = value; } 
        }

        public ScedulerMessageItem( EScedulerMessage message )
        {
            m_message = message;
        }
    }
}
