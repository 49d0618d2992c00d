using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>
    /// Mono's settings provider reads the config file of the entry assembly, which the test runner's
    /// domain does not have, so the applicationSettings of the tests' App.config would be left
    /// unread: this copies them into each settings class (named by its section, its assembly the
    /// first part of the name).
    /// </summary>
    public static class AppSettings
    {
        public static void Apply()
        {
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            foreach (var section in config.Root.Elements("applicationSettings").Elements())
            {
                var name = section.Name.LocalName;
                var type = Type.GetType($"{name}, {name.Split('.')[0]}", true);
                var settings = (SettingsBase)type.GetProperty("Default").GetValue(null);
                foreach (var setting in section.Elements("setting"))
                {
                    var key = (string)setting.Attribute("name");
                    var converter = TypeDescriptor.GetConverter(settings.Properties[key].PropertyType);
                    settings[key] = converter.ConvertFromInvariantString(setting.Element("value").Value);
                }
            }
        }
    }
}
