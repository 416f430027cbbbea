/*
 * Collects the renderer of each ParticleSystem under this object in Awake. It then lets a caller
 * set all of their sortingOrder values at once, to a number, to this object's layer index, or to
 * the index of a named layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// エフェクトのSortingLayerを生成時に指定するためのクラス.
/// </summary>
public class ParticleSortingLayer : MonoBehaviour
{
	// パーティクル.
	ParticleSystem[] m_particleSystems = null;
	// 描画コンポーネント.
	List<Renderer> m_renderers = new List<Renderer>();
	
	void Awake()
	{
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();
		
		// パーティクルが持つ描画コンポーネントを格納しておく．
		foreach (ParticleSystem particle in m_particleSystems)
		{
			Renderer renderer = particle.GetComponent<Renderer>();
			// ParticleSystems without a Renderer are logged and left out of the list.
			if (renderer == null)
			{
				Console.LogError("Failed GetComponent Renderer", true);
				continue;
			}
			m_renderers.Add(renderer);
		}
	}
	
	/// <summary>
	/// レイヤー番号をレンダラーに指定 (生成直後に呼ぶ).
	/// </summary>
	/// <param name="layer">変更先layer</param>
	public void SetOrderInLayer(int layer)
	{
		for (int i = 0; i < m_renderers.Count; i++)
		{
			if (m_renderers[i] != null)
			{
				m_renderers[i].sortingOrder = layer;
			}
		}
	}
	
	/// <summary>
	/// 現在のレイヤー番号と同じものをレンダラーに指定 (生成直後に呼ぶ)
	/// </summary>
	public void SetOrderInLayer()
	{
		SetOrderInLayer(gameObject.layer);
	}
	
	/// <summary>
	/// レイヤー名をレンダラーに指定 (生成直後に呼ぶ)
	/// </summary>
	public void SetOrderInLayerName(string layerName)
	{
		// NameToLayer returns -1 for an unknown name, and that value is then used as the order.
		SetOrderInLayer(LayerMask.NameToLayer(layerName));
	}
}
