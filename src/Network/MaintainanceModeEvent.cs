/*
 * Parameterless UnityEvent that AWSClient raises when the server config reports maintenance mode.
 */
using UnityEngine.Events;

namespace Network
{
    public class MaintainanceModeEvent : UnityEvent
    {        
    }
}
