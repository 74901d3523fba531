/*
 * Keeps attachment property name/value pairs as one JSON object inside an injected serialized data
 * store. Each get or set reloads and parses the whole text; a set changes one key and writes the
 * whole dictionary back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELLERA.EWS.Synchronization
{
	public class AttachmentCustomPropertiesStore : IAttachmentCustomPropertiesStore
	{
		private readonly ISerializedDataStore _dataStore;

		public AttachmentCustomPropertiesStore(ISerializedDataStore dataStore)
		{
			_dataStore = dataStore;
		}

		public string GetPropertyValue(string propertyName)
		{
			var items = LoadProperties();
			// An unknown name returns null rather than throwing.
			if (items.ContainsKey(propertyName))
			{
				return items[propertyName];
			}

			return null;
		}

		public void SetPropertyValue(string propertyName, string propertyValue)
		{
			var items = LoadProperties();
			items[propertyName] = propertyValue;
			SaveProperties(items);
		}

		private Dictionary<string, string> LoadProperties()
		{
			var text = _dataStore.GetSerializedData();
			var items = DeserializeObject<Dictionary<string, string>>(text);

			if (items == null)
			{
				items = new Dictionary<string, string>();
			}

			return items;
		}

		private void SaveProperties(Dictionary<string, string> properties)
		{
			var text = SerializeObject(properties);
			_dataStore.SetSerializedData(text);
		}

		private T DeserializeObject<T>(string text) where T : class
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(text);
			}
			catch
			{
				// Missing or unparsable text yields null, which LoadProperties turns into an empty
				// dictionary, so the next set replaces that text.
				return null;
			}
		}

		private string SerializeObject<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
