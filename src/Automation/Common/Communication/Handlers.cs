/*
 * Declares callback shapes for a received message and for a newly connected client.
 */
namespace Automation.Common.Communication
{
    public delegate void OnMessageReceivedHandler(Message message);

    public delegate void OnClientConnectedHandler();
}
