// Stand-in for the Unity engine: LayerMask (a bit mask of layers) and the fixed table of layer names.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers and those the game names (its screen manager's layers and their panels).
		static readonly string[] s_names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"GUI", "FrontGUI", "TopGUI", "SystemGUI", "DebugGUI",
			"PanelGUI", "PanelFrontGUI", "PanelTopGUI", "PanelSystemGUI", "PanelDebugGUI",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "",
		};

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(s_names, layerName);
		}
	}
}
