/*
 * One chunk-map cell: content type, ground type and spawned object.
 */
using Assets.Scripts.Themes;

namespace Assets.Scripts.Level
{
	using UnityEngine;

	public class Cell
	{
		public CellType cellType;
		public GroundType groundType;
		public GameObject gameObject;
	}
}
