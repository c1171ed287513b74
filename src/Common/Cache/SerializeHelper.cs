/*
 * Static helpers that write an object to a file with BinaryFormatter or XmlSerializer and read one
 * back with BinaryFormatter. Each method opens its own FileStream, logs and rethrows
 * SerializationException, and closes the stream in finally whether or not the call succeeded.
 */
using System;
using System.Xml;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Common.Cache
{
    public class SerializeHelper
    {

        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<SerializeHelper>();

        /// <summary>
        /// mode decides what happens to an existing file: Create overwrites it, CreateNew throws,
        /// and Append writes after its end.
        /// </summary>
        public static void SerializeToBinary(object obj, string path, System.IO.FileMode mode)
        {
            System.IO.FileStream fileStream = new System.IO.FileStream(path, mode);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            { 
                formatter.Serialize(fileStream, obj);
            }
            catch (System.Runtime.Serialization.SerializationException sEx)
            {
                logger.WriteTraceLog(LogLevel.Error, sEx.Message);
                Console.WriteLine("Failed to serialize. Reason: " + sEx.Message);
                throw;
            }
            finally
            {
                fileStream.Close();
            }
        } 

        /// <summary>
        /// Uses FileMode.Create, so writing again to the same path replaces the old file.
        /// </summary>
        public static void SerializeToBinary(object obj, string path)
        {
            SerializeToBinary( obj,  path, System.IO.FileMode.Create);
        }

        public static void SerializeToXmlFile(object obj, string path, System.IO.FileMode mode)
        {
            // The serializer is built for the object's runtime type, so obj must be non-null and
            // that type needs a public parameterless constructor.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            System.IO.FileStream fileStream = new System.IO.FileStream(path, mode);
            try
            {
                serializer.Serialize(fileStream, obj);
            }
            catch (System.Runtime.Serialization.SerializationException sEx)
            {
                logger.WriteTraceLog(LogLevel.Error, sEx.Message);
                Console.WriteLine("Failed to serialize. Reason: " + sEx.Message);
                throw;
            }
            finally
            {
                fileStream.Close();
            }
        }

        public static object DeserializeFromBinary(Type type, string path)
        {
            object obj = new object();
            // FileMode.Open throws FileNotFoundException when the file is absent, before the try
            // block is entered.
            System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open);
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // BinaryFormatter rebuilds whatever type was written, so the caller gets back the
                // stored object graph.
                obj = (binaryFormatter.Deserialize(fileStream));
            }
            catch (System.Runtime.Serialization.SerializationException sEx)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + sEx.Message);
                logger.WriteTraceLog(LogLevel.Error, sEx.Message);
                throw;
            }
            finally
            {
                fileStream.Close();
            }
            return obj;
        }



    }
}
