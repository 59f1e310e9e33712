using System;

namespace USBFT.Commands
{
    /// <summary>
    /// Raises an event through a copy of its handler, so a missing handler is no error.
    /// </summary>
    public static class EventRaiser
    {
        public static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}
