/*
 * Loads a recording's archive metadata from its ".bin" file and turns it into a RenderModel for a
 * given time. NextFile may run on a worker thread: it marks the requested path under a lock,
 * deserializes outside the lock, and stores the result only if that path is still current. Stop
 * clears both the path and the metadata.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Control.ArchivePlayer;
using Loggers;
using MetadataRenderer;
using MetadataRenderer.Models;
using System;
using System.IO;
using UtilsCommon;

namespace VideoArchive.Views.Controls
{
    class MetaProcessor     // чтение архиваа.  fo time - вычисление объекта
    {
        private readonly BrandContract.IServiceResources _serviceResources;

        public MetaProcessor(BrandContract.IServiceResources serviceResources)
        {
            _serviceResources = serviceResources;
        }

        ArchiveMetadata _meta;
        string _filePath = "";
        private readonly object _sync = new object();

        public void NextFile(FileTime ftime)
        {
            lock (_sync)
            {
                // A repeated request for the same path keeps the metadata already loaded.
                if (_filePath == ftime.Path) return;
                _meta = null;
                _filePath = ftime.Path;
            }
            {
                ArchiveMetadata meta = null;
                try
                {
                    var fileInfo = new FileInfo(ftime.Path + ".bin");
                    if (fileInfo.Exists)
                    {
                        meta = fileInfo.BinaryDeserialize<ArchiveMetadata>();
                    }
                    else
                    {
                        meta = null;
                    }
                }
                catch (Exception e)
                {
                    // A failed read is logged and leaves meta null.
                    e.Log();
                }
                lock (_sync)
                {
                    // If Stop or another NextFile changed the path in the meantime, this result is
                    // discarded.
                    if (_filePath == ftime.Path) _meta = meta;
                }
            }

            
        }
        public void Stop()
        {
            lock (_sync)
            {
                _meta = null;
                _filePath = "";
            }
        }

        public RenderModel GetForTime(double milliseconds)
        {
            // Returns null until a file has loaded; each call builds a new adapter.
            if (_meta is null) return null;
            return new RenderMetaAdapter(_serviceResources).ConvertArchive(_meta, milliseconds);
        }
    }
}
