/*
 * Parameterless UnityEvent subclass giving listeners a named, concrete event type.
 */
using UnityEngine;
using UnityEngine.Events;

public class OjisanStateChanged : UnityEvent
{
    
}
