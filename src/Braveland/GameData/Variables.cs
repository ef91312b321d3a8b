/*
 * Free-form JObject stored under "variables" in Save. It is created on first access, and
 * ToElementary returns null until it is touched or loaded.
 */
using LitJson;

namespace Braveland.GameData
{
	public class Variables
	{
		private JObject _data;

		public JObject Data
		{
			get { return _data ?? (_data = new JObject()); }
		}

		public JValue ToElementary()
		{
			return _data;
		}

		public void FromElementary(JValue data)
		{
			_data = data.Object() ?? new JObject();
		}
	}
}
