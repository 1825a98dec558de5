/*
 * Wraps news data and starts a WWW image download when Image is set.
 */
using UnityEngine;

namespace Model {
	public class NewsItem {
		public NewsData Data;
		public WWW WWW;
		public NewsItem(NewsData data) {
			Data = data;
			if (!string.IsNullOrEmpty (data.Image)) {
				WWW = new WWW (data.Image);
			}
		}
	}
}
