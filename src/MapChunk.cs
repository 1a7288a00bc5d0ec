/*
 * Builds one segment of the level map. Awake creates a level tile under each child of the level
 * container and a milestone flag under the last child. Configure maps the chunk index to a slice
 * of the level list, wires the click callbacks and the flag's milestone number, and clears the
 * level manager's just-completed marker when that level falls inside this chunk. Awake must run
 * before Configure, GetTile or UpdateWithFriends, because all three read the tile array.
 */
using System.Collections.Generic;
using Core;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using TensServerObjects;

public class MapChunk: MonoBehaviour
{
	[SerializeField]
	LevelTile m_levelTileModel;
	[SerializeField]
	Transform m_levelContainer;
	[SerializeField]
	MapFlag m_flagPrefab;

	Image m_background;
	LevelTile[] m_levelTiles;
	MapFlag m_flag;



	void Awake()
	{
		m_background = GetComponent<Image>();

		// The container needs at least one child, because the flag is placed under the last one.
		int containerCount = m_levelContainer.childCount;
		m_levelTiles = new LevelTile[containerCount];

		for(int i = 0; i < containerCount; i++)
		{
			m_levelTiles[i] = Instantiate<LevelTile>(m_levelTileModel, m_levelContainer.GetChild(i), false);
		}

		m_flag = Instantiate<MapFlag>(m_flagPrefab, m_levelContainer.GetChild(containerCount - 1), false);
	}



	public LevelTile GetTile(int i)
	{
		return m_levelTiles[i];
	}



	public Color GetColor()
	{
		return m_background.color;
	}



	public void Configure(LevelSettings[] levels, int chunkIndex, System.Action<int> onLevelClicked, System.Action onCompletedChunk)
	{
		if(chunkIndex >= 0)
		{
			int containerCount = m_levelTiles.Length;
			// All chunks have the same size, so with 5 tiles chunk 2 covers levels 10 to 14.
			int startIndex = containerCount * chunkIndex;

			for(int i = 0; i < containerCount; i++)
			{
				int index = i + startIndex;
				// Tiles past the end of the level list are configured with null settings.
				LevelSettings settings = index < levels.Length ? levels[index] : null;
				// Only the chunk's last tile receives the chunk-completed callback.
				m_levelTiles[i].Configure(index, settings, onLevelClicked, i == containerCount - 1 ? onCompletedChunk : null);
			}

			// The milestone is one past the chunk's last index, for example 15 for chunk 2 with 5
			// tiles.
			m_flag.Configure(startIndex + m_levelContainer.childCount);

			int justCompleted = MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel();
			// The just-completed marker is consumed by the first chunk configured whose range
			// contains it.
			if(justCompleted >= startIndex && justCompleted < startIndex + containerCount)
			{
				MonoSingleton<LevelManager>.Instance.ResetJustCompleted();
			}
		}
	}



	public void UpdateWithFriends(Dictionary<int, List<string>> friendsOnMap)
	{
		if(friendsOnMap != null)
		{
			for(int i = 0; i < m_levelTiles.Length; i++)
			{
				m_levelTiles[i].UpdateWithFriends(friendsOnMap);
			}
		}
	}
}
