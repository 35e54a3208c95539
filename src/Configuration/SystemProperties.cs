/*
 * Defines the ProWatch connection settings, checks submitted values and keeps the accepted ones.
 * The static definition list supplies each setting's key, display name and default.
 * ValidateProperties checks a batch of values against those keys and the license. UpdateProperties
 * copies a batch into the instance properties. UpdateProperties does no checking of its own, so
 * values are expected to pass ValidateProperties first; otherwise a non-numeric time override
 * makes it throw.
 */
namespace QualaRix.Configuration;

using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using CustomDevelopment.Common;

internal class SystemProperties
{
    public string AdminUser { get; private set; }
    public string AdminPassword { get; private set; }
    public string ProWatchWorkstationName { get; private set; }

    public string ProWatchApiUrl { get; private set; }

    public string ProWatchEventsUrl { get; private set; }

    public string ProWatchDataUrl { get; private set; }

    /// <summary>
    /// Stays 60 until an update supplies the time-override key; the definition below uses the same
    /// value as its default.
    /// </summary>
    public int ProWatchTimeOverrideSeconds { get; private set; } = 60;


    /// <summary>
    /// These strings must match across the definition list and both switches. ValidateProperties
    /// only checks keys found in the definition list, and UpdateProperties logs any other key as
    /// unknown.
    /// </summary>
    private static class Keys
    {
        public const string User = "ACUser";
        public const string Password = "ACPassword";
        public const string Workstation = "ACProWatchWorkstation";
        public const string ApiUrl = "ACProWatchApiUrl";
        public const string EventsUrl = "ACProWatchEventsUrl";
        public const string DataUrl = "ACProWatchDataUrl";
        public const string TimeOverrideSeconds = "ACTimeOverrideSeconds";
    }

    /// <summary>
    /// Static, so every instance shares it; there is one entry per setting. The password entry
    /// carries extra properties that bound its length between 4 and 10.
    /// </summary>
    private static List<ACPropertyDefinition> _propertyDefinitions = new List<ACPropertyDefinition>
        {
            new ACPropertyDefinition(
                Keys.User,
                "ProWatch User",
                "user",
                0,
                false,
                "The admin user",
                "StringType",
                null
            ),

            new ACPropertyDefinition(
                Keys.Password,
                "ProWatch Password",
                "pass",
                0,
                false,
                "The admin password",
                "PasswordStringType",
                new[] {
                    new ACProperty("PasswordStringTypeMinLength", "4"),
                    new ACProperty("PasswordStringTypeMaxLength", "10")
                }
            ),

            new ACPropertyDefinition(
                Keys.Workstation,
                "ProWatch Workstation name",
                "PW-Workstation",
                0,
                true,
                "Machine name of the Pro-Watch workstation",
                "StringType",
                null
            ),

            new ACPropertyDefinition(
                Keys.ApiUrl,
                "ProWatch API Url",
                "http://localhost:8734/pwapi/v2/",
                0,
                false,
                "Url of the API Service",
                "StringType",
                null
            ),

            new ACPropertyDefinition(
                Keys.EventsUrl,
                "ProWatch Events Service Url",
                "http://localhost:8735/pwevents/",
                0,
                true,
                "Url of the Events Service",
                "StringType",
                null
            ),

            new ACPropertyDefinition(
                Keys.DataUrl,
                "ProWatch Data Servce Url",
                "http://localhost:8736/PWDataService/",
                0,
                true,
                "Url of the Data Service",
                "StringType",
                null
            ),

            new ACPropertyDefinition(
                Keys.TimeOverrideSeconds,
                "Time Override (sec)",
                "60",
                1,
                false,
                "Time in seconds for the TimeOverride command",
                "IntType",
                null
            )
        };

    public static IEnumerable<ACPropertyDefinition> PropertyDefinitions
    {
        get { return _propertyDefinitions; }
    }

    public static ACPropertyValidationResult ValidateProperties(
        IEnumerable<ACProperty> properties)
    {
        // The license is checked before any value, so an invalid license fails the whole batch
        // even when every value is fine.
        if (!Licensing.IsLicenseOk)
        {
            return new ACPropertyValidationResult("License", "Invalid license");
        }

        // Returns at the first failing value, so each call reports at most one problem; settings
        // missing from the batch are not checked at all.
        foreach (ACProperty property in properties)
        {
            ACPropertyDefinition propertyDefinition =
                _propertyDefinitions.FirstOrDefault(def => def.Key == property.Key);

            // Keys with no definition are ignored here, though UpdateProperties still logs them as
            // unknown.
            if (propertyDefinition == null) continue;

            switch (property.Key)
            {
                case Keys.User:
                case Keys.Password:
                case Keys.Workstation:
                    if (string.IsNullOrWhiteSpace(property.Value))
                    {
                        return new ACPropertyValidationResult(
                            property.Key,
                            propertyDefinition.DisplayName + " cannot be empty."
                        );
                    }
                    break;
                case Keys.ApiUrl:
                case Keys.EventsUrl:
                case Keys.DataUrl:
                    if (string.IsNullOrWhiteSpace(property.Value) || !Uri.IsWellFormedUriString(property.Value, UriKind.Absolute))
                    {
                        return new ACPropertyValidationResult(
                            property.Key,
                            propertyDefinition.DisplayName + " is invalid. Must be a valid URL."
                        );
                    }
                    break;
                case Keys.TimeOverrideSeconds:
                    // For example "60" passes, while "0", "-5" or "abc" fail; values beyond the
                    // int range also fail because TryParse returns false.
                    if (!int.TryParse(property.Value, out int seconds) || seconds <= 0)
                    {
                        return new ACPropertyValidationResult(
                            property.Key,
                            propertyDefinition.DisplayName + " must be a positive integer."
                        );
                    }
                    break;
            }
        }

        // Built with no key or message, meaning every checked value passed.
        return new ACPropertyValidationResult();
    }

    /// <summary>
    /// Overwrites only the settings present in the batch; the rest keep their previous values or
    /// defaults. No checks happen here.
    /// </summary>
    public void UpdateProperties(IEnumerable<ACProperty> properties)
    {
        foreach (ACProperty p in properties)
        {
            switch (p.Key)
            {
                case Keys.User:
                    this.AdminUser = p.Value;
                    break;
                case Keys.Password:
                    this.AdminPassword = p.Value;
                    break;
                case Keys.Workstation:
                    this.ProWatchWorkstationName = p.Value;
                    break;
                case Keys.ApiUrl:
                    this.ProWatchApiUrl = p.Value;
                    break;
                case Keys.EventsUrl:
                    this.ProWatchEventsUrl = p.Value;
                    break;
                case Keys.DataUrl:
                    this.ProWatchDataUrl = p.Value;
                    break;
                case Keys.TimeOverrideSeconds:
                    // int.Parse throws on a non-numeric or out-of-range value, which
                    // ValidateProperties would have rejected.
                    this.ProWatchTimeOverrideSeconds = int.Parse(p.Value);
                    break;
                default:
                    Logger.Instance.LogError($"Unknown property key: {p.Key} with value {p.Value}");
                    break;
            }
        }
    }
}
