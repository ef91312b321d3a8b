using LitJson;

namespace Braveland.GameData
{
	/// <summary>
	/// Data that SaveManager keeps under DataId, per save slot when HasSlot; local data is never written.
	/// </summary>
	public interface IPersistentData
	{
		string DataId { get; }

		bool HasSlot { get; }

		bool IsLocal { get; }

		JValue ToElementary();

		/// <summary>
		/// Receives null when nothing is stored, and then resets to defaults.
		/// </summary>
		void FromElementary(JValue data);
	}
}
