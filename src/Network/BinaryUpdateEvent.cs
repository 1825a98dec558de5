/*
 * Parameterless UnityEvent that AWSClient raises when the server requires a newer app build.
 */
using UnityEngine.Events;

namespace Network
{
    public class BinaryUpdateEvent : UnityEvent
    {        
    }
}
