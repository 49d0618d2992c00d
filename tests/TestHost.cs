using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using LocalServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The local services' stand-in, started once in-process for the whole run at the address the
    /// clients use (LoginService fixes http://localhost:9110/).
    /// </summary>
    public static class TestHost
    {
        private static ServiceHost _services;

        public static ServiceHost Services
        {
            get
            {
                lock (typeof(TestHost))
                {
                    if (_services == null)
                    {
                        ApplyConfigSettings();
                        _services = new ServiceHost("http://localhost:9110/", new Dictionary<string, string>());
                        _services.Start();
                    }

                    return _services;
                }
            }
        }

        /// <summary>
        /// Mono's settings provider reads only the entry assembly's config file, and the runner's
        /// test domain has no entry assembly, so the applicationSettings of tests/App.config are put
        /// into each library's Settings.Default here (each section is named by its settings class,
        /// whose assembly is the first part of that name).
        /// </summary>
        private static void ApplyConfigSettings()
        {
            var group = (ApplicationSettingsGroup)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                .GetSectionGroup("applicationSettings");
            foreach (ClientSettingsSection section in group.Sections)
            {
                var name = section.SectionInformation.Name;
                var type = Type.GetType($"{name}, {name.Split('.')[0]}", true);
                var settings = (ApplicationSettingsBase)type.GetProperty("Default").GetValue(null);
                foreach (SettingElement setting in section.Settings)
                {
                    var converter = TypeDescriptor.GetConverter(settings.Properties[setting.Name].PropertyType);
                    settings[setting.Name] = converter.ConvertFromInvariantString(setting.Value.ValueXml.InnerText);
                }
            }
        }
    }
}
