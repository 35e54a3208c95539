/*
 * Describes the access control plugin to the platform: fixed ID, name and version, no icons or
 * categories, and property definitions and validation delegated to SystemProperties. Each
 * GenerateAccessControlSystem call returns a fresh QualaRixSystem.
 */
using QualaRix.Configuration;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Plugin
{
    public class QualaRixPlugin : ACPlugin
    {
        /// <summary>
        /// A new Guid object is built on each read, but always from the same string, so the ID
        /// stays stable.
        /// </summary>
        public override Guid Id => new Guid("2d56c775-c6e5-4e23-a96d-84106183ef69");
        public override string Name => "XProtect Pro-Watch Integration";
        public override Version Version => new Version("3.0.51.0");

        public override string VersionText
        {
            get
            {
                int iChar;
                // Parsing "0" yields 0, which is outside 1–26, so this returns "3.0"; a value of 2
                // would instead give "3.0b".
                if (!Int32.TryParse("0", out iChar) || iChar <= 0 || iChar >= 27)
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", "3", "0");
                else
                    return string.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}", "3", "0", (char)('a' + iChar - 1));
            }
        }
        public override Image Icon => null;
        public override void Init() { }
        public override void Close() { }
        public override IEnumerable<ACIconInfo> GetIcons() => null;
        public override IEnumerable<ACCategoryInfo> GetCategories() => null;
        public override IEnumerable<ACPropertyDefinition> GetPropertyDefinitions() => SystemProperties.PropertyDefinitions;
        public override ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties) => SystemProperties.ValidateProperties(properties);
        public override ACSystem GenerateAccessControlSystem() => new QualaRixSystem();
    }
}
