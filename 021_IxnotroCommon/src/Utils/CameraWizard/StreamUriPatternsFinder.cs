/*
 * Parses an XML camera URL catalogue into StreamUriPattern objects once, at construction, and then
 * filters them by free-text search. The nested storage class deserializes the XML into the
 * generated Manufacturers classes and pairs each manufacturer with each of its url entries. It
 * turns every pair into a pattern and drops the pairs it cannot use. Find lowercases the filter,
 * splits it into terms and keeps the patterns whose lowercased Text satisfies ContainsAll for
 * those terms.
 */
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UtilsCommon;
using Ixnotro.Common.Utils.CameraWizard.CameraUrls;

namespace Ixnotro.Common.Utils.CameraWizard
{
    /// <summary>
    /// Класс предоставляет поиск по строкам с описанием паттернов
    /// </summary>
    public class StreamUriPatternsFinder
    {
        private readonly StreamUriPattern[] _streamUriPatterns;
        /// <summary>
        /// массив, содержащий все распарсенные паттерны
        /// </summary>
        public ICollection<StreamUriPattern> StreamUriPatterns => _streamUriPatterns;
        /// <summary>
        /// создает объект типа StreamUriPatternsFinder и заполняет массив распарсенных паттернов
        /// </summary>
        public StreamUriPatternsFinder(string xml)
        {
            _streamUriPatterns = StreamUriPatternsStorage.Load(xml);
        }

        /// <summary>
        /// Поиск всевозможных паттернов, которые удовлетворяют заданному фильтру
        /// </summary>
        public StreamUriPattern[] Find(string filter)
        {
            // Splitting on single spaces yields empty pieces for runs of spaces, and the Where
            // step removes them. A null filter throws NullReferenceException here.
            var terms = filter.Split(' ')
                .Select(t => t.Trim())
                .Where(t => !string.IsNullOrEmpty(t))
                .Select(t => t.ToLower())
                .ToArray();

            // Matching patterns keep their catalogue order.
            return _streamUriPatterns.Where(url => Accept(url, terms)).ToArray();
        }

        private static bool Accept(StreamUriPattern url, string[] terms)
        {
            return url.Text.ToLower().ContainsAll(terms);
        }

        /// <summary>
        /// Класс, который парсит XML-файл с описанием паттернов и возвращает массив парсинга
        /// </summary>
        static class StreamUriPatternsStorage
        {
            public static StreamUriPattern[] Load(string camerasXml)
            {
                // Null XML gives an empty catalogue. Malformed XML is not caught, so XmlSerializer
                // throws and the finder constructor fails.
                if (camerasXml == null)
                {
                    return new StreamUriPattern[0];
                }
                using (var sr = new System.IO.StringReader(camerasXml))
                {
                    return Convert((Manufacturers)new XmlSerializer(typeof(Manufacturers)).Deserialize(sr));
                }
            }

            private static StreamUriPattern[] Convert(Manufacturers manufactures)
            {
                // Missing Manufacturer or url elements leave null arrays, which are treated as
                // empty. Pairs that Convert rejects come back null and are filtered out.
                return (manufactures.Items ?? Enumerable.Empty<ManufacturersManufacturer>())
                    .SelectMany(manufacturer => manufacturer.url ?? Enumerable.Empty<ManufacturersManufacturerUrl>(), (manufacturer, url)
                    => Convert(manufacturer, url)).Where(p => p != null).ToArray();
            }

            private static StreamUriPattern Convert(ManufacturersManufacturer manufacturer,
                ManufacturersManufacturerUrl url)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(url.prefix))
                    {
                        return null;
                    }
                    int? port = null;
                    int t;
                    // A missing or non-numeric port attribute leaves the port null instead of
                    // failing the entry.
                    if (int.TryParse(url.port, out t))
                    {
                        port = t;
                    }
                    var manuf = (manufacturer.name ?? "").Trim();
                    // A name or version of "other", in any letter case, counts as absent. For
                    // example, manufacturer "Other" with version "X100" yields Text " X100".
                    manuf = manuf.ToLower() == "other" ? "" : manuf;
                    var model = (url.version ?? "").Trim();
                    model = model.ToLower() == "other" ? "" : model;
                    if (string.IsNullOrEmpty(manuf) && string.IsNullOrEmpty(model))
                    {
                        return null;
                    }
                    return new StreamUriPattern(manuf, model, url.prefix, StreamUriPatternType.Ffmpeg, url.url, port);
                }
                catch (Exception ex)
                {
                    // Any exception, such as the constructor rejecting port 70000, is logged here.
                    // Only this entry is skipped.
                    ex.LogEx("Failed to parse a camera url");
                }
                return null;
            }
        }
    }
}
