/*
 * Extension methods turn objects into JSON strings, binary files, XML strings and XML files, and
 * read them back. No state is shared between calls, and each call builds its own serializer for
 * the static type T. Errors are handled in different ways. The JSON methods, the binary writer,
 * the XML writers and Deserialize_unsave let exceptions reach the caller. The other readers pass
 * the exception to Loggers.LoggerEx.Log and return default(T).
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

using System.Reactive.Disposables;



namespace UtilsCommon
{
   public static class SerializationEx
   {
      #region JSON


      /// <summary>
      /// Serialize object to Json
      /// </summary>      
      public static string SerializeJson<T>(this T source)
      {
         // DeSerializeJson uses the same DateTime pattern, so dates written here read back there;
         // changing one without the other breaks round trips.
         var settings = new DataContractJsonSerializerSettings
         {
            DateTimeFormat = new DateTimeFormat("yyyy-MM-ddTHH:mm:ss.fffZ")
         };

         var ser = new DataContractJsonSerializer(typeof(T), settings);
         using(var memStream = new MemoryStream())
         {
            ser.WriteObject(memStream, source);
            // The serializer leaves the position at the end of the stream, so it has to be rewound
            // or ReadToEnd would return an empty string.
            memStream.Position = 0;
            return new StreamReader(memStream).ReadToEnd();
         }
      }


      /// <summary>
      /// Deserialize Json to object
      /// </summary>      
      public static T DeSerializeJson<T>(this string source)
      {
         // Null, empty or whitespace-only input gives default(T) without calling the serializer;
         // malformed non-blank JSON throws to the caller.
         if(string.IsNullOrWhiteSpace(source))
            return default(T);

         var settings = new DataContractJsonSerializerSettings
         {
            DateTimeFormat = new DateTimeFormat("yyyy-MM-ddTHH:mm:ss.fffZ")
         };

         var ser = new DataContractJsonSerializer(typeof(T), settings);
         // The JSON text is turned into UTF-8 bytes, which is what the serializer reads here.
         using(var memStream = new MemoryStream(Encoding.UTF8.GetBytes(source)))
         {
            return (T)ser.ReadObject(memStream);
         }
      }


      #endregion JSON

      #region BINARY

      public static void BinarySerialize<T>(this T source, string path)
      {
         var binaryFormatter = new BinaryFormatter();
         // OpenOrCreate creates the file if it is missing, and writing starts at the beginning of
         // the file.
         using(var fs = new FileStream(@path, FileMode.OpenOrCreate))
         {
            binaryFormatter.Serialize(fs, source);
         }
      }


      public static T BinaryDeserialize<T>(this FileInfo file)
      {
         try
         {
            var binaryFormatter = new BinaryFormatter();
            // The whole file is read into memory first, so the file handle is already closed when
            // deserialization runs.
            using(var ms = new MemoryStream(File.ReadAllBytes(file.FullName)))
            {
               return (T)binaryFormatter.Deserialize(ms);
            }
         }
         catch(Exception ex)
         {
            // Any failure gives default(T) after logging, with the file name added: a missing
            // file, bad data or a result that can't be cast to T.
            Loggers.LoggerEx.Log(ex, "File name: " + file.FullName);
         }

         return default(T);
      }
      #endregion




      #region XML
      /// <summary>
      /// Serialize object to XML string
      /// </summary>
      /// <typeparam name="T">the objected tyep</typeparam>
      /// <param name="source">the source object</param>
      /// <returns> the xml</returns>
      public static string Serialize<T>(this T source)
      {
         // With a StringWriter the XML declaration names UTF-16, because that is the writer's
         // encoding.
         using(var writer = new StringWriter())
         {
            var formatter = new XmlSerializer(typeof(T));
            formatter.Serialize(writer, source);
            return writer.GetStringBuilder().ToString();
         }
      }


      /// <summary>
      /// Serialize object to XML file
      /// </summary>
      /// <typeparam name="T">the objected tyep</typeparam>
      /// <param name="source">the source object</param>
      /// <param name="path">the xml file path</param>
      /// <returns> the source object</returns>
      public static T Serialize<T>(this T source, string path)
      {
         // StreamWriter(path) creates or overwrites the file. The source is returned unchanged so
         // that calls can be chained.
         using(var writer = new StreamWriter(path))
         {
            var formatter = new XmlSerializer(typeof(T));
            formatter.Serialize(writer, source);
            return source;
         }
      }



      /// <summary>
      /// Deserilaeze xml string
      /// </summary>
      /// <typeparam name="T">serialized object type</typeparam>
      /// <param name="data">the xml</param>
      /// <returns></returns>
      public static T DeserializeSafe<T>(this string data)
      {
         // Deserialize<T> already logs its own failures; this catch turns anything that still
         // escapes into default(T).
         try
         {
            return Deserialize<T>(data);
         }
         catch
         {
            return default(T);
         }
      }


      /// <summary>
      /// Deserilaeze xml string
      /// </summary>
      /// <typeparam name="T">serialized object type</typeparam>
      /// <param name="data">the xml</param>
      /// <returns></returns>
      public static T Deserialize<T>(this string data)
      {
         // Null returns default(T) without logging, but an empty string reaches XmlSerializer,
         // fails, and is logged.
         if(data == null)
            return default(T);

         try
         {
            var formatter = new XmlSerializer(typeof(T));
            using(var reader = new StringReader(data))
            {
               return (T)formatter.Deserialize(reader);
            }
         }
         catch(Exception ex)
         {
            Loggers.LoggerEx.Log(ex);
         }

         return default(T);
      }


      /// <summary>
      /// Deserilaeze xml
      /// </summary>
      /// <typeparam name="T">serialized object type</typeparam>
      /// <param name="file">the xml</param>
      /// <returns></returns>
      public static T Deserialize<T>(this FileInfo file)
      {
         try
         {
            var formatter = new XmlSerializer(typeof(T));
            // FileShare.Read lets other readers open the file at the same time while this stream
            // is open.
            using(var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
               return (T)formatter.Deserialize(stream);
            }
         }
         catch(Exception ex)
         {
            Loggers.LoggerEx.Log(ex, "File name: " + file.FullName);
         }

         return default(T);
      }


      /// <summary>
      /// Unlike Deserialize(FileInfo), any exception here goes to the caller, and FileMode.Open
      /// without a FileAccess asks for read-write access.
      /// </summary>
      public static T Deserialize_unsave<T>(this FileInfo file)
      {
         var formatter = new XmlSerializer(typeof(T));
         using(var stream = new FileStream(file.FullName, FileMode.Open))
         {
            return (T)formatter.Deserialize(stream);
         }
      }
      #endregion
   }
}
