using System;
using System.IO;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// A save slot, kept in a file under the persistent data path.
	/// </summary>
	public class GameDataStore
	{
		private readonly string m_path;

		public int Slot { get; private set; }

		public GameData Data { get; private set; }

		/// <summary>
		/// When the slot was last saved (UTC).
		/// </summary>
		public DateTime LastModified
		{
			get { return File.GetLastWriteTimeUtc(m_path); }
		}

		public GameDataStore(int slot)
		{
			Slot = slot;
			m_path = Path.Combine(Application.persistentDataPath, "slot" + slot + ".json");
			Data = (File.Exists(m_path) ? JSONSerialiserAlternative.Parse<GameData>(File.ReadAllText(m_path)) : null) ?? new GameData();
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_path));
			File.WriteAllText(m_path, JSONSerialiserAlternative.AsString(Data));
		}

		/// <summary>
		/// Empties the slot: its file goes and it holds a new game.
		/// </summary>
		public void Delete()
		{
			File.Delete(m_path);
			Data = new GameData();
		}
	}
}
