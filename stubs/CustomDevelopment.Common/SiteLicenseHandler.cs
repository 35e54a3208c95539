// Stand-in for the maker's site licence handler (namespace CustomDevelopment.Common.Handlers.Single),
// which no registry serves. It is a licence check that always refuses: no licence is ever found,
// and nothing can make it pass.
using System;
using System.Collections.ObjectModel;
using VideoOS.Platform.License;

namespace CustomDevelopment.Common.Handlers.Single
{
    public class SiteLicenceModel
    {
        public Guid PluginId { get; set; }
        public string Name { get; set; }
        public string LicenceId { get; set; }
    }

    public class SiteLicenseHandler
    {
        private readonly SiteLicenceModel _model;

        public SiteLicenseHandler(SiteLicenceModel model)
        {
            _model = model;
        }

        public bool HasLicense => false;
        public bool IsLicenseOk => false;
        public bool IsTrial => false;

        public string GetErrorMessage() => $"No licence was found for {_model.Name}.";

        public string GetWarningMessage() => "";

        public Collection<LicenseInformation> GetLicenseInformations() =>
            [new LicenseInformation { PluginId = _model.PluginId, Name = _model.Name, LicenseType = _model.LicenceId }];

        /// <summary>
        /// The stand-in holds no connection or file to release.
        /// </summary>
        public void Close() { }
    }
}
