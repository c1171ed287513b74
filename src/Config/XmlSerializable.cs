/*
 * Helper types for XML-serialized configuration: a name/value element, a string wrapper written as
 * CDATA, and an ordered collection of name/value pairs with lookup by name.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace VALRELIO.Runtime.Config
{
    /// <summary>
    /// Serialized as a key element with the name as an attribute and the value as the element's
    /// text.
    /// </summary>
    [XmlType("key")]
    public class KeyValue
    {
        [XmlAttribute("name")]
        public string Key { get; set; }



        [XmlText]
        public string Value { get; set; }

    }

    public class CDATAString : IXmlSerializable
    {
        [XmlIgnore]
        public string Value { get; set; }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            // ReadElementContentAsString accepts both text and CDATA content and moves the reader
            // past the end tag.
            this.Value = reader.ReadElementContentAsString();
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            // CDATA keeps characters such as < and & unescaped; XmlWriter.WriteCData throws if the
            // text contains the CDATA end sequence.
            writer.WriteCData(this.Value);
        }

        #endregion


        public static implicit operator string(CDATAString cdataString)
        {
            return cdataString.Value;
        }

        /// <summary>
        /// Lets a plain string be assigned where a CDATAString is expected, wrapping it in a new
        /// instance.
        /// </summary>
        public static implicit operator CDATAString(string content)
        {
            return new CDATAString { Value = content };
        }

    }


    public class KeyValueCollection : Collection<KeyValue>
    {

        public KeyValueCollection() : base() { }

        /// <summary>
        /// Add does not check for an existing key, so duplicates are kept; lookups and Remove act
        /// on the first match.
        /// </summary>
        public void Add(string key, string value)
        {
            this.Add(new KeyValue { Key = key, Value = value });
        }

        public bool Contains(string key)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Key == key)
                {
                    return true;
                }
            }
            return false;
        }

        public string GetValue(string key)
        {
            // Returns null both when the key is absent and when its value is null.
            KeyValue pair = this[key];
            if (pair == null)
            {
                return null;
            }
            else
            {
                return pair.Value;
            }
        }



        public new KeyValue this[string key]
        {
            get
            {
                // Linear scan using case-sensitive ordinal equality; this[i] here is the int
                // indexer inherited from Collection<T>.
                for (int i = 0; i < this.Count; i++)
                {
                    KeyValue pair = this[i];
                    if (pair.Key == key)
                    {
                        return pair;
                    }
                }
                return null;
            }
        }

        public bool Remove(string key)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Key == key)
                {
                    // Only the first matching entry is removed, so a duplicated key still has
                    // later entries afterwards.
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
    }
}
