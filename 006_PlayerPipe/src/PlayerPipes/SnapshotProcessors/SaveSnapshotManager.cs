/*
 * Writes one snapshot to disk: the JPEG bytes as snapName.jpg in the given folder, then one
 * XML-serialized EventModel file per event, named snapName_Number.meta.
 */
using System;
using System.IO;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using Loggers;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal abstract class SaveSnapshotManager
    {
        protected const string SnapshotExtension = "jpg";

        protected void SaveSnapshot(EventModel[] events, byte[] bytes, string snapName, string path)
        {
            ImageUtil.SaveImage(path, $"{snapName}.{SnapshotExtension}", bytes);
            // An error while writing the image propagates to the caller and skips the meta files.
            // A failing meta file is logged inside SaveMeta, so the other events are still
            // written.
            events.ForEach(it => SaveMeta(path, it, snapName), e => e.Log());
        }

        private void SaveMeta(string dir, EventModel evnt, string snapName)
        {
            try
            {
                // FileMode.Create overwrites any meta file that has the same snapshot name and
                // event number.
                using (var stream = new FileStream(Path.Combine(dir, $"{snapName}_{evnt.Number}.meta"),
                    FileMode.Create, FileAccess.Write))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(EventModel));
                    using (var writer = new StreamWriter(stream))
                    {
                        serializer.Serialize(writer, evnt);
                        writer.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }
    }
}
