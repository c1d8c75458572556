/*
 * Indexes route number formats by Name, filled once from the array given to the constructor. A
 * repeated name makes that Add throw, and no method changes the set afterwards.
 */
using SMSCenter.Utils;

namespace SMSCenter.Gateway.Routes
{
	public class Formatters
	{
		private SerializableDictionary<string, Format> formats;

		public Formatters(Format[] routeFormats)
		{
			formats = new SerializableDictionary<string, Format>();
			initSelf(routeFormats);
		}

		public bool IsExist(string formatName)
		{
			return formats.ContainsKey(formatName);
		}

		public Format GetFormat(string formatName)
		{
			return formats[formatName];
		}

		public bool TryGet(string formatName, out Format format)
		{
			return formats.TryGetValue(formatName, out format);
		}

		private void initSelf(Format[] routeFormats)
		{
			for (int i = 0; i < routeFormats.Length; i++)
			{
				formats.Add(routeFormats[i].Name, routeFormats[i]);
			}
		}
	}
}
