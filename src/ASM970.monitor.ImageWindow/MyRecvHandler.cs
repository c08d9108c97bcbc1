/*
 * Declares an event-style callback passing the raising object and an EventObj payload.
 */
using ASM970.Lib.RemoteTransObject;

namespace ASM970.monitor.ImageWindow
{
    public delegate void MyRecvHandler(object sender, EventObj e);
}
