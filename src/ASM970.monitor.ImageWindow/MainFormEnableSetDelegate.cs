/*
 * Declares a parameterless callback type whose handler returns a boolean to the caller.
 */
namespace ASM970.monitor.ImageWindow
{
    /// <summary>
    /// When handlers are combined, invoking returns only the last handler's result.
    /// </summary>
    public delegate bool   MainFormEnableSetDelegate ();
}
