/*
 * Plain pair of a notification type string and its content.
 */
using System;

namespace Model {
	public class Notification {
		public string Type;
		public string Content;
	}
}
