/*
 * Declares an event-style callback carrying the raising object and an integer state.
 */
namespace ASM970.monitor.ImageWindow
{
    public delegate void MyPlayStatusConfirmHandler(object sender, int state);
}
