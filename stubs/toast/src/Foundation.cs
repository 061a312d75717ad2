/*
 * Stand-in for the Windows toast API (not Windows code): Windows.Foundation's typed event handler, which the toast
 * events use.
 */
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
