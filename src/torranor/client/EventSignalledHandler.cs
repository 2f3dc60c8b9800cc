/*
 * Declares a parameterless callback type for event-signal notifications.
 */
namespace torranor.client
{
    public delegate void EventSignalledHandler();

}
