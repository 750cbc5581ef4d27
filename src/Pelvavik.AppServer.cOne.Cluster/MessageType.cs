/*
 * Message kinds; the Hello and Welcome names begin each packet's text.
 */
namespace Pelvavik.AppServer.cOne.Cluster
{
    public enum MessageType{
        None,Hello,Welcome
    }
}
