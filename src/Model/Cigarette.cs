/*
 * Holds a cigarette's type and 2D position; the constructor leaves Pos at zero.
 */
using System;
using UnityEngine;

namespace Model {
	public class Cigarette {
		public CigaretteType Type;
		public Vector2 Pos;

		public Cigarette(CigaretteType type) {
			Type = type;
		}
	}
}
