/*
 * One story step: an ID, an action type and up to three string arguments, stored as passed.
 */
using System;

namespace Model {
	public class StoryItem {
		public int ID;
		public StoryActionType Type;
		public string Args1;
		public string Args2;
		public string Args3;

		public StoryItem (int id, StoryActionType type, string args1, string args2, string args3) {
			this.ID = id;
			Type = type;
			Args1 = args1;
			Args2 = args2;
			Args3 = args3;
		}
	}
}
