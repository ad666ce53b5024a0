/*
 * Asks the OpenAI chat completions service for a camera's stream URI patterns and turns the reply
 * into PatternData. ResolveAsync builds a prompt from the manufacturer and model and posts it with
 * the inherited ApiKey as bearer token. It then takes the first choice's message text and extracts
 * the JSON array from it. The returned patterns carry only the prefix, port and path, and leave
 * the IP address, sizes and channel null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using UtilsCommon;
using Ixnotro.Common.Types;

namespace Ixnotro.Common.Utils.OpenAi
{

    public class CameraUriResolver : OpenAiManager
    {
        /// <summary>
        /// A single client is shared by all instances and calls instead of being created for each
        /// request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public async Task<IReadOnlyList<PatternData>> ResolveAsync(
            string manufacturer,
            string model,
            string username,
            string password)
        {
            
            // A blank manufacturer or model is left out of the prompt.
            var prompt = BuildPrompt(manufacturer, model);
            var responseText = await CallOpenAiAsync(prompt);
            return ParseResponse(responseText);
        }

        private static string BuildPrompt(string manufacturer, string model)
        {
            var sb = new StringBuilder();
            // Append joins these sentences with no separator. The format spec from the first
            // AppendLine onward is broken into lines.
            sb.Append("You are an expert in IP camera protocols.");
            sb.Append("Return a JSON array of all known standard media URI patterns for the following camera.");
            sb.Append("Only return URIs that represent actual video streams.");
            sb.Append("Exclude any URIs that point to snapshots, images, thumbnails, metadata endpoints, control interfaces, or non-streaming resources.");
            sb.Append("The returned URIs must correspond to real - time video transport protocols such as RTSP, RTMP, HTTP(s) live video streams(HLS, DASH), or vendor - specific streaming endpoints.");
            sb.Append("Do not include still-image URLs, JPEG / MJPEG single - frame endpoints, CGI commands, or any non-video resources.");

            if (!string.IsNullOrWhiteSpace(manufacturer))
                sb.Append("Manufacturer: " + manufacturer + ". ");
            if (!string.IsNullOrWhiteSpace(model))
                sb.Append("Model: " + model + ". ");

            sb.AppendLine();
            sb.AppendLine("Return ONLY a valid JSON array, no explanations. Each element must have:");
            // The field names requested here, prefix, uri and port, correspond to PatternItem's
            // properties, which ParseResponse fills.
            sb.AppendLine("  \"prefix\": protocol prefix, e.g. \"rtsp://\" or \"http://\"");
            sb.AppendLine("  \"uri\": path and query part. Use [USERNAME] and [PASSWORD] as credential placeholders,");
            sb.AppendLine("          or [AUTH] for base64-encoded \"username:password\".");
            sb.AppendLine("  \"port\": integer port number, 0 if default for the protocol.");
            sb.AppendLine("Example output:");
            sb.AppendLine("[");
            sb.AppendLine("  {\"prefix\":\"rtsp://\",\"uri\":\"/cam/realmonitor?channel=1&subtype=00&authbasic=[AUTH]\",\"port\":554},");
            sb.AppendLine("  {\"prefix\":\"http://\",\"uri\":\"cgi-bin/jpg.cgi?channel=1&id=[USERNAME]&pass=[PASSWORD]\",\"port\":80}");
            sb.AppendLine("]");

            return sb.ToString();
        }

        private static async Task<string> CallOpenAiAsync(string prompt)
        {
            // A single user message carries the whole prompt, and temperature 0 requests the least
            // random sampling.
            var requestBody = new
            {
                model = "gpt-4o-mini",
                messages = new[] { new { role = "user", content = prompt } },
                temperature = 0
            };

            var json = new JavaScriptSerializer().Serialize(requestBody);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            using (var request = new HttpRequestMessage(HttpMethod.Post, "https://api.openai.com/v1/chat/completions"))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", ApiKey);
                request.Content = content;
                using (var response = await _httpClient.SendAsync(request))
                {
                    // A non-success status throws HttpRequestException, which propagates to
                    // ResolveAsync's caller.
                    response.EnsureSuccessStatusCode();
                    var raw = await response.Content.ReadAsStringAsync();

                    // OpenAI returns:
                    // {"choices":[{"message":{"content":"<your response text>"}}], ...}
                    var ser = new JavaScriptSerializer();
                    var js = ser.Deserialize<OpenAiChatResponse>(raw);
                    // When the reply, its choices or the message is missing, "[]" is returned, and
                    // ParseResponse turns it into an empty list.
                    return js?.Choices?[0]?.Message?.Content ?? "[]";
                }
            }
        }
        private static IReadOnlyList<PatternData> ParseResponse(string responseText)
        {
            // The array is cut from the first '[' to the last ']', so text or code fences around
            // it are ignored. For example, "Here: [{...}] done" yields "[{...}]".
            var start = responseText.IndexOf('[');
            var end = responseText.LastIndexOf(']');
            // No brackets, or a last ']' before the first '[', gives an empty list instead of an
            // error. Malformed JSON between the brackets still makes Deserialize throw.
            if (start < 0 || end < 0 || end <= start)
                return new List<PatternData>();

            var arrayJson = responseText.Substring(start, end - start + 1);

            var ser = new JavaScriptSerializer();
            var patterns = ser.Deserialize<List<PatternItem>>(arrayJson);

            if (patterns == null)
                return new List<PatternData>();

            var result = new List<PatternData>(patterns.Count);
            foreach (var p in patterns)
            {
                // Items without a prefix are skipped. A port of 0, which the prompt defines as the
                // protocol default, is kept as it is.
                if (string.IsNullOrWhiteSpace(p.Prefix))
                    continue;

                result.Add(new PatternData(
                    p.Prefix,
                    null,           // IpAddress (не нужен для OpenAI)
                    p.Port,
                    p.Uri,
                    null,           // height
                    null,           // width
                    null            // channel
                ));
            }
            return result;
        }

        /// <summary>
        /// Mirrors only the parts of the chat response that are read: the choices, their message
        /// and its content.
        /// </summary>
        private class OpenAiChatResponse
        {
            public List<Choice> Choices { get; set; }
            public class Choice
            {
                public Message Message { get; set; }
            }
            public class Message
            {
                public string Content { get; set; }
            }
        }



        private class PatternItem
        {
            public string Prefix { get; set; }
            public string Uri { get; set; }
            /// <summary>
            /// An element without a port deserializes to 0.
            /// </summary>
            public int Port { get; set; }
        }

    }

}
