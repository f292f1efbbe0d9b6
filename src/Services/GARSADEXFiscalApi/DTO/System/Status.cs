/*
 * Models the JSON body of the service's status reply, with nested certificate, licence and alert
 * records. Each property has an explicit JSON name, so the C# names can differ in case from the
 * names on the wire. The deposit check reads the queue size and the two initial-deposit flags to
 * decide when a pay-in or pay-out has been processed. The app starter treats any successful status
 * reply as proof that the service is running.
 */
using Newtonsoft.Json;
using System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System
{
    internal class Status
    {
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("versionCode")]
        public int VersionCode { get; set; }

        [JsonProperty("isConfigured")]
        public bool IsConfigured { get; set; }

        [JsonProperty("certificateInfo")]
        public Certificateinfo CertificateInfo { get; set; }

        [JsonProperty("efiEnvironment")]
        public string EfiEnvironment { get; set; }

        [JsonProperty("requireInitialDeposit")]
        public bool RequireInitialDeposit { get; set; }

        [JsonProperty("allowedInitialDeposit")]
        public bool AllowedInitialDeposit { get; set; }

        /// <summary>
        /// Count of items still waiting in the service's queue; PayInOutStatusCheck waits for this
        /// to reach zero.
        /// </summary>
        [JsonProperty("efiQueueSize")]
        public int EfiQueueSize { get; set; }

        [JsonProperty("activeLicence")]
        public Activelicence ActiveLicence { get; set; }

        [JsonProperty("licences")]
        public Licence[] Licences { get; set; }

        [JsonProperty("alerts")]
        public Alerts Alerts { get; set; }
    }

    public class Certificateinfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("organization")]
        public string Organization { get; set; }

        [JsonProperty("organizationUnit")]
        public string OrganizationUnit { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("tin")]
        public string Tin { get; set; }

        [JsonProperty("validFrom")]
        public DateTime ValidFrom { get; set; }

        [JsonProperty("validTo")]
        public DateTime ValidTo { get; set; }
    }

    public class Activelicence
    {
        /// <summary>
        /// Licence validity dates stay raw strings, unlike the certificate's ValidFrom and ValidTo
        /// above, which Json.NET parses into DateTime.
        /// </summary>
        [JsonProperty("validFrom")]
        public string ValidFrom { get; set; }

        [JsonProperty("validTo")]
        public string ValidTo { get; set; }
    }

    public class Alerts
    {
        [JsonProperty("applicationUpdateAvailable")]
        public string ApplicationUpdateAvailable { get; set; }
    }

    public class Licence
    {
        [JsonProperty("validFrom")]
        public string ValidFrom { get; set; }

        [JsonProperty("validTo")]
        public string ValidTo { get; set; }
    }
}
