/*
 * String constants for the configuration XML: two namespace URIs and the element names of the
 * configuration sections.
 */
namespace VALRELIO.Runtime.Config
{
    public class SectionUtil
    {
        /// <summary>
        /// These are const fields, so other assemblies copy the values in at compile time; changing
        /// one requires rebuilding every assembly that uses it.
        /// </summary>
        public const string ConfigNamespace = "http://www.braletor.com/valrelio/6.0/xsd";
        public const string SectionNamespace = "http://www.braletor.com/valrelio/6.0/xsd/section";

        /// <summary>
        /// Section names are plain strings compared as written, so their case must match the
        /// element names in the configuration files.
        /// </summary>
        public const string SYSTEM_SECTION = "system";
        public const string LOG_SECTION = "logConfig";
        public const string SCHEDULE_SECTION = "taskConfig";
        public const string DAS_SECTION = "das";
        public const string NAMEDSQL_SECTION = "namedSql";
        public const string RESOURCE_SECTION = "resource";
        public const string SCRIPT_SECTION = "script";
        public const string INTERNALSERVICE_SECTION = "internalService";
        public const string TXTRANSACTION_SECTION = "txTransaction";
        public const string DS_SECTION = "ds";
        public const string SUBSCRIBER_CONFIG_SECTION = "subscriberConfig";
        public const string LISTENER_SECTION = "listener";
        public const string CACHE_SECTION = "cacheConfig";
        public const string DIAGNOSTICS_SECTION = "diagnostics";
        public const string EXTERNAL_SERVICE_SECTION = "externalService";
        public const string MESSAGING_SECTION = "messaging";

        public const string MODULE_LICENSES_SECTION = "modules";
    }
}
