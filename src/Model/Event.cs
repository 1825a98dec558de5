/*
 * Concrete UnityEvent subclasses for app-wide notifications; only AdsBlockStateChanged passes an
 * argument, a bool.
 */
using UnityEngine.Events;

namespace Model {
	public class ChangeLanguageEvent : UnityEvent {}
	public class StateUpdatedEvent : UnityEngine.Events.UnityEvent {}
	public class UserDataChanged : UnityEvent {}
	public class SettingsUpdatedEvent : UnityEvent {}
	public class AdsBlockStateChanged : UnityEvent<bool> {}
}
