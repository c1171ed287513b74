/*
 * Holds the error codes passed to VALRELIOConfigurationException when finding, loading or reading
 * configuration goes wrong; each is a string field, and the exception's constructors take it
 * together with optional parameters and an optional inner exception.
 */
namespace VALRELIO.Runtime.Config
{
    public static class ConfigurationErrorCode
    {
        /// <summary>
        /// Each code is a six-digit number, then "$", then the code name. The numbers 000001 to
        /// 000053 are all in use across the const and static fields, so a new code needs 000054 or
        /// higher.
        /// </summary>
        public const string NOT_FOUND_SYSTEM_MODULE = "000001$NOT_FOUND_SYSTEM_MODULE";
        public const string CONFIG_PATH_IS_NULL = "000002$CONFIG_PATH_IS_NULL";
        /// <summary>
        /// Thrown by VALRELIOConfiguration when a section element cannot be deserialized into its
        /// registered type, wrapping the XmlSerializer exception.
        /// </summary>
        public const string CONFIG_FILE_FORMAT_ERROR = "000003$CONFIG_FILE_FORMAT_ERROR";
        public const string CONFIG_STREAM_IS_NULL = "000004$CONFIG_STREAM_IS_NULL";
        public const string XML_DOCUMENT_LOAD_ERROR = "000005$XML_DOCUMENT_LOAD_ERROR";
        public const string CONFIG_DOCUMENT_IS_NULL = "000006$CONFIG_DOCUMENT_IS_NULL";
        public const string CONFIG_PARSE_ERROR = "000007$CONFIG_PARSE_ERROR";
        /// <summary>
        /// Thrown when biz.config is missing at load time, with the file path as its parameter; a
        /// missing VALRELIO.config is only logged.
        /// </summary>
        public const string CONFIG_FILE_NOT_EXIST = "000008$CONFIG_FILE_NOT_EXIST";
        public const string SAVE_CONFIG_FAILURE = "000009$SAVE_CONFIG_FAILURE";
        public const string UPDATE_CONFIG_DOCUMENT_ERROR = "000010$UPDATE_CONFIG_DOCUMENT_ERROR";
        public const string CONFIG_VALUE_PARSE_ERROR = "000011$CONFIG_VALUE_PARSE_ERROR";
        public const string GROUP_PARSE_ERROR = "000012$GROUP_PARSE_ERROR";
        public const string CONFIG_ARGUMENT_PARSE_ERROR = "000013$CONFIG_ARGUMENT_PARSE_ERROR";
        public const string CONFIG_ELEMENT_IS_NULL = "000014$CONFIG_ELEMENT_IS_NULL";
        public const string CONFIG_MODULE_NAME_IS_NULL = "000015$CONFIG_MODULE_NAME_IS_NULL";
        public const string CONFIG_GROUP_NAME_IS_NULL = "000016$CONFIG_GROUP_NAME_IS_NULL";
        public const string CONFIG_ELEMENT_ALREADY_EXISTS = "000017$CONFIG_ELEMENT_ALREADY_EXISTS";
        public const string CONFIG_ELEMENT_KEY_IS_NULL = "000018$CONFIG_ELEMENT_KEY_IS_NULL";
        public const string CONFIG_ELEMENT_KEY_NOT_MATCH = "000019$CONFIG_ELEMENT_KEY_NOT_MATCH";
        public const string CONFIG_GROUP_IS_NULL = "000020$CONFIG_GROUP_IS_NULL";
        public const string CONFIG_GROUP_NAME_NOT_MATCH = "000021$CONFIG_GROUP_NAME_NOT_MATCH";
        public const string CONFIG_GROUP_ALREADY_EXISTS = "000022$CONFIG_GROUP_ALREADY_EXISTS";
        public const string CONFIG_MODULE_IS_NULL = "000023$CONFIG_MODULE_IS_NULL";
        public const string CONFIG_MODULE_NAME_NOT_MATCH = "000024$CONFIG_MODULE_NAME_NOT_MATCH";
        public const string CONFIG_IS_NULL = "000025$CONFIG_IS_NULL";
        public const string CONFIG_MODULE_ALREADY_EXISTS = "000026$CONFIG_MODULE_ALREADY_EXISTS";
        public const string NOT_FOUND_SERVICE_MODULE = "000027$NOT_FOUND_SERVICE_MODULE";
        public const string HANDLER_START_FILE_NOT_EXIST = "000028$HANDLER_START_FILE_NOT_EXIST";
        public const string CLONE_CONFIGURATION_FAILURE = "000029$CLONE_CONFIGURATION_FAILURE";
        public const string CULTURE_NAME_INVALID = "000030$CULTURE_NAME_INVALID";
        public const string NOT_FOUND_TRANSACTION_CONFIG = "000031$NOT_FOUND_TRANSACTION_CONFIG";
        public const string NOT_FOUND_DAS_CONFIG = "000032$NOT_FOUND_DAS_CONFIG";
        public const string NOT_FOUND_DATASOURCE_CONFIG = "000033$NOT_FOUND_DATASOURCE_CONFIG";
        public const string INIT_SEQUENCE_GENERATOR_FAILURE = "0000034$INIT_SEQUENCE_GENERATOR_FAILURE";
        public const string CONFIG_SEQUENCE_DATASOURCE_NAME_IS_NULL = "000035$CONFIG_SEQUENCE_DATASOURCE_NAME_IS_NULL";
        public const string NOT_FOUND_CONTEXT_MODULE = "000036$NOT_FOUND_CONTEXT_MODULE";
        public const string CONFIG_STREAM_IS_ERROR = "000037$CONFIG_STREAM_IS_ERROR";
        /// <summary>
        /// The const block jumps from 000037 to 000045 because 000038 to 000044 are the static
        /// fields further down.
        /// </summary>
        public const string NOT_FOUND_MODULE = "000045$NOT_FOUND_MODULE";
        public const string NOT_FOUND_GROUP = "000046$NOT_FOUND_GROUP";
        public const string NOT_FOUND_LISTENER_CONFIG = "000047$NOT_FOUND_LISTENER_CONFIG";
        public const string CONFIG_DATASOURCE_IS_ERROR = "000048$CONFIG_DATASOURCE_IS_ERROR";
        public const string CONFIG_DATASOURCE_REFSOURCE_IS_NULL = "000049$CONFIG_DATASOURCE_REFSOURCE_IS_NULL";
        public const string CONFIG_DATASOURCE_REFSOURCE_IS_MUTUAL = "000050$CONFIG_DATASOURCE_REFSOURCE_IS_MUTUAL";
        /// <summary>
        /// Thrown without parameters by VALRELIOConfigurationManager.Initialize when no biz.config
        /// is found and that error is not set to be ignored.
        /// </summary>
        public const string NOT_FOUND_BIZ_CONFIG_FILE = "000052";

        /// <summary>
        /// Unlike the const fields above, these static fields are read at run time from this
        /// assembly, so callers see their current value; they cannot serve as attribute arguments
        /// or switch case labels.
        /// </summary>
        public static string CONFIG_FILE_IS_NULL = "000053$CONFIG_FILE_IS_NULL";
        public static string SECTIONCONFIG_FILE_NOT_EXIST = "000038$SECTIONCONFIG_FILE_NOT_EXIST";
        /// <summary>
        /// Thrown when section.config exists but cannot be deserialized into SectionConfig,
        /// wrapping the deserializer's exception.
        /// </summary>
        public static string SECTIONCONFIG_FILE_FORMAT_ERROR = "000039$SECTIONCONFIG_FILE_FORMAT_ERROR";
        public static string SECTIONCONFIG_TYPENAME_IS_NULL = "000040$SECTIONCONFIG_TYPENAME_IS_NULL";
        public static string SECTIONCONFIG_NAME_NOT_EXIST = "000041$SECTIONCONFIG_NAME_NOT_EXIST";
        public static string NOT_FOUND_TYPE = "000042$NOT_FOUND_TYPE";
        public static string CREATE_OBJECT_ERROR_BY_TYPENAME = "000043$CREATE_OBJECT_ERROR_BY_TYPENAME";
        /// <summary>
        /// Thrown with the section name when section.config registers a name that is already
        /// registered, either by a built-in section type or by an earlier entry of the same file.
        /// </summary>
        public static string SECTIONCONFIG_REPEAT_ERROR = "000044$SECTIONCONFIG_REPEAT_ERROR";
        /// <summary>
        /// Thrown by the generic GetSection when the requested type has no SectionAttribute, with
        /// the type name as parameter.
        /// </summary>
        public static string SECTION_ATTRIBUTE_NOT_EXIST = "000051$SECTION_ATTRIBUTE_NOT_EXIST";
    }
}
