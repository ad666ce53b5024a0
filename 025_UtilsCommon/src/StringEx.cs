/*
 * String extension helpers: a check for chars above 255, file-name cleaning, GUID parsing, clamped
 * substrings, character stripping, CSV field quoting, term matching and CRC hashing. Each method
 * works alone with no shared state.
 */
using System;
using System.Text;

using System.Text.RegularExpressions;

using System.Linq;
using System.IO;

using Crc32C;

namespace UtilsCommon
{
   public static class StringEx
   {
      public static bool ContainsUnicodeCharacter(this string input)
      {
         // Only code points above 255 count, so Latin-1 letters such as 'é' return false.
         return input.Any(c => c > 255);
      }


      public static string MakeValidFileName(this string name)
      {
         var invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
         // The first alternative turns trailing dots (with any invalid chars just before them)
         // into one "_". The second turns each run of invalid chars into one "_". Example: "a:b.."
         // becomes "a_b_".
         var invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
         // GetInvalidFileNameChars | Microsoft Docs  https://docs.microsoft.com/en-us/dotnet/api/system.io.path.getinvalidfilenamechars

         return Regex.Replace(name, invalidRegStr, "_");
      }


      public static Guid ParseGuid(this string source)
      {
         // When parsing fails TryParse sets the out value to Guid.Empty, so invalid input gives
         // Guid.Empty instead of throwing.
         Guid.TryParse(source, out var guid);
         return guid;
      }


      /// <summary>
      /// Returns a sub string of specified length from a specified start index
      /// </summary>
      /// <param name="source">the source string</param>
      /// <param name="from">start position</param>
      /// <param name="length">the len using for return sub string</param>      
      /// <returns></returns>    
      public static string Take(this string source, uint from, uint length)
      {
         // Whitespace-only input is returned unchanged, not cut.
         if(string.IsNullOrWhiteSpace(source))
            return source;

         // Example: "hello" with from 3 and length 10 passes this check (5 >= 4) and gives
         // Substring(3, 2) = "lo"; with from 5 it gives an empty string.
         if(source.Length < from + 1)
            return string.Empty;

         return source.Substring((int)from, Math.Min(source.Length - (int)from, (int)length));
      }


      /// <summary>
      /// Remove from string all special characters
      /// </summary>
      /// <param name="str">the original string</param>
      /// <returns></returns>      
      public static string RemoveSpecialCharacters(this string str)
      {
         // Only ASCII letters, digits, '_' and '.' are kept. Example: "a-b c.txt" becomes
         // "abc.txt".
         return Regex.Replace(str, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
      }


      /// <summary>
      /// strings must accept comma."abc , abc"
      /// </summary>      
      public static string FormatCsv(this string obj)
      {
         var output = obj.ToString();

         // Quotes are doubled before wrapping. Example: say "hi" becomes "say ""hi""" with outer
         // quotes.
         if(output.Contains("\""))
            output = output.Replace("\"", "\"\"");

         if(output.Contains(",") || output.Contains("\""))
            output = "\"" + output + "\"";

         else if(output.Contains(Environment.NewLine))
            output = "\"" + output + "\"";

         return output;
      }


      /// <summary>
      /// Determines whether any term is contained inside the source; otherwise false. Case sensitive       
      /// </summary>      
      public static bool ContainsAny(this string source, params string[] terms)
      {
         source = source ?? "";
         // With no terms, ContainsAny returns false and ContainsAll returns true, because All over
         // an empty set is vacuously true.
         terms = terms ?? new string[0];
         return terms.Any(term => source.Contains(term));
      }


      /// <summary>
      /// Determines whether all terms are contained inside the source; otherwise false. Case sensitive
      /// </summary>      
      public static bool ContainsAll(this string source, params string[] terms)
      {
         source = source ?? "";
         terms = terms ?? new string[0];
         return terms.All(term => source.Contains(term));
      }


      public static int GetCRC(this string source)
      {
         try
         {
            // Encoding.ASCII replaces non-ASCII chars with '?', so strings that differ only in
            // those chars hash the same. The unsigned result is cast to int, so large values
            // become negative.
            var hash = Crc32CAlgorithm.Compute(Encoding.ASCII.GetBytes(source));
            return (int)hash;
         }
         catch
         {
            // If computing the CRC throws, the string's GetHashCode is returned instead of a CRC
            // value.
            return source.GetHashCode();
         }
      }


      /// <summary>
      /// hash of phpid</summary>     
      public static uint GetPhpCRC(this string source)
      {
         try
         {
            return Crc32.Compute(Encoding.UTF8.GetBytes(source));
         }
         catch
         {
            // Any exception from encoding or hashing is reported as 0.
            return 0;
         }
      }
   }
}
