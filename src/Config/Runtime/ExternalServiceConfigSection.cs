/*
 * Configuration section, read through XML serialization, that carries an enabled flag and the name
 * of an authentication provider type, both as child elements of the external service section.
 */
using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
    [XmlRoot(SectionUtil.EXTERNAL_SERVICE_SECTION, Namespace = VALRELIOConfigurationConstants.XsdNamespace600)]
    [Section(SectionUtil.EXTERNAL_SERVICE_SECTION)]
    public class ExternalServiceConfigSection : VALRELIOConfigurationSection
    {
        public override string SectionName
        {
            get { return SectionUtil.EXTERNAL_SERVICE_SECTION; }
        }

        [XmlElement("enabled")]
        public bool Enabled { get; set; }

        [XmlElement("authenticationProviderTypeName")]
        public string AuthenticationProviderTypeName { get; set; }
    }
}
