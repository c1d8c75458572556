/*
 * Builds a registry of formatter instances once, when the provider is constructed. Each exported
 * class of the executing assembly that implements an interface named IFormatter is created and
 * stored under its simple class name. GetFormatter then only reads that registry and returns null
 * for a key it does not hold.
 */
using System;
using System.Reflection;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.Formatter
{
    public class FormatterProvider : ServiceBase
    {
        private SerializableDictionary<string, IFormatter> formatters;

        public FormatterProvider()
        {
            formatters = new SerializableDictionary<string, IFormatter>();
            loadFormatters();
        }

        public IFormatter GetFormatter(string key)
        {
            if (formatters.ContainsKey(key))
            {
                return formatters[key];
            }
            return null;
        }

        private void loadFormatters()
        {
            formatters.Clear();
            foreach (Type impl in Assembly.GetExecutingAssembly().GetExportedTypes())
            {
                try
                {
                    // The interface is matched by its simple name, ignoring case. CreateInstance
                    // needs a public parameterless constructor. If it throws, or if Add throws on
                    // a repeated class name, the error is logged and the loop moves on to the next
                    // type.
                    if (impl.IsClass &&
                        impl.GetInterface("IFormatter", true) != null)
                    {
                        IFormatter formatter = (IFormatter)Activator.CreateInstance(impl);

                        formatters.Add(impl.Name, formatter);
                        Log.DebugFormat("OK formatterprovider: Formatter '{0}' has been added.", impl.Name);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("EX formatterprovider: An error occurred while adding formatter '{0}'.", impl.Name), ex);
                }
            }
        }
    }
}
