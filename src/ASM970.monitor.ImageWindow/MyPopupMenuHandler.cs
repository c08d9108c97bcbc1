/*
 * Declares an event-style callback carrying the raising object and an integer actionType.
 */
namespace ASM970.monitor.ImageWindow
{
    public delegate void MyPopupMenuHandler(object sender, int actionType);
}
